/*
 * Reads named query-string values from the current web request or from a given string, and falls
 * back to a default when a name is missing.
 */
using System.Collections.Specialized;
using System.Web;

namespace BusinessLogicLayer
{
    public class URLMessage
    {
        private readonly NameValueCollection _params;

        public URLMessage()
        {
            _params = HttpContext.Current.Request.QueryString;
        }

        public URLMessage(string queryString)
        {
            _params = HttpUtility.ParseQueryString(queryString);
        }

        public string GetParam(string name, string defaultValue)
        {
            // A name that is present with an empty value returns an empty string, not the default.
            return _params[name] ?? defaultValue;
        }
    }
}
