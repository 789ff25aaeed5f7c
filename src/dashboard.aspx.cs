/*
 * Dashboard page load that establishes who the user is, either from URL parameters or from an
 * existing forms-authentication ticket, and copies six values (AppMode, UserID, GUID, Customer_ID,
 * Customer_Name and UserName) into hidden fields on the master page. With a full parameter set, it
 * issues a ticket whose user data is the whole query string, so later requests can rebuild the
 * same values from the cookie alone. Without parameters and without authentication it redirects to
 * the login page, and any exception clears the session before that redirect.
 */
using System;
using System.Web.Security;
using System.Web.UI.WebControls;
using BusinessLogicLayer;

public class Dashboard : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            URLMessage messageObj = new URLMessage();
            // All six parameters must be non-empty; if any one is missing, an authenticated user
            // is served from the stored ticket instead.
            if (messageObj.GetParam("UserName", "") != "" && messageObj.GetParam("UserID", "") != "" &&
               messageObj.GetParam("GUID", "") != "" && messageObj.GetParam("Customer_ID", "") != "" &&
                messageObj.GetParam("Customer_Name", "") != "" &&
               messageObj.GetParam("AppMode", "") != "")
            {
                //Creating TicketObj
                string _TokenEndTime = System.Configuration.ConfigurationManager.AppSettings["TokenEndTime"].ToString();
                // An empty setting gives a 20-minute lifetime, while "30" gives 30; a missing key
                // makes ToString throw, ending in the catch.
                int _intTokenTime = _TokenEndTime == "" ? 20 : Convert.ToInt32(_TokenEndTime);
                // The raw query string is stored as the ticket's user data, which the
                // authenticated branch later parses back into parameters.
                FormsAuthenticationTicket ticketObj = new FormsAuthenticationTicket(1, messageObj.GetParam("UserName", ""), DateTime.Now, DateTime.Now.AddMinutes(_intTokenTime), false, Request.QueryString.ToString(), FormsAuthentication.FormsCookiePath);

                // Using the configured forms cookie name lets forms authentication recognise the
                // ticket on the next request.
                Response.Cookies.Add(new System.Web.HttpCookie(FormsAuthentication.FormsCookieName, FormsAuthentication.Encrypt(ticketObj)));

                // If the master page lacks any of these fields, the Value assignment throws and
                // the catch sends the user to login.
                HiddenField _hdfUserId = (HiddenField)Page.Master.FindControl("hdfUserId");
                HiddenField _hdfGUID = (HiddenField)Page.Master.FindControl("hdfGUID");
                HiddenField _hdfCustomer_ID = (HiddenField)Page.Master.FindControl("hdfCustomer_ID");
                HiddenField _hdfCustomer_Name = (HiddenField)Page.Master.FindControl("hdfCustomer_Name");
                HiddenField _hdfAppMode = (HiddenField)Page.Master.FindControl("hdfAppMode");
                HiddenField _hdfUserName = (HiddenField)Page.Master.FindControl("hdfUserName");
                _hdfAppMode.Value = messageObj.GetParam("AppMode", "");
                _hdfUserId.Value = messageObj.GetParam("UserID", "");
                _hdfGUID.Value = messageObj.GetParam("GUID", "");
                _hdfCustomer_ID.Value = messageObj.GetParam("Customer_ID", "");
                _hdfCustomer_Name.Value = messageObj.GetParam("Customer_Name", "");
                _hdfUserName.Value = messageObj.GetParam("UserName", "");
                DBConnectionBL.SetConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["PeltabexSupportString"].ConnectionString;
            }
            else if (System.Web.HttpContext.Current.User.Identity.IsAuthenticated)
            {

                // The cast assumes forms authentication, so the identity carries the ticket issued
                // above.
                FormsIdentity id = (FormsIdentity)User.Identity;
                FormsAuthenticationTicket ticket = id.Ticket;

                // Get the stored user-data
                string userData = ticket.UserData;

                messageObj = new URLMessage(userData);

                HiddenField _hdfUserId = (HiddenField)Page.Master.FindControl("hdfUserId");
                HiddenField _hdfGUID = (HiddenField)Page.Master.FindControl("hdfGUID");
                HiddenField _hdfCustomer_ID = (HiddenField)Page.Master.FindControl("hdfCustomer_ID");
                HiddenField _hdfCustomer_Name = (HiddenField)Page.Master.FindControl("hdfCustomer_Name");
                HiddenField _hdfAppMode = (HiddenField)Page.Master.FindControl("hdfAppMode");
                HiddenField _hdfUserName = (HiddenField)Page.Master.FindControl("hdfUserName");
                _hdfAppMode.Value = messageObj.GetParam("AppMode", "");
                _hdfUserId.Value = messageObj.GetParam("UserID", "");
                _hdfGUID.Value = messageObj.GetParam("GUID", "");
                _hdfCustomer_ID.Value = messageObj.GetParam("Customer_ID", "");
                _hdfCustomer_Name.Value = messageObj.GetParam("Customer_Name", "");
                _hdfUserName.Value = messageObj.GetParam("UserName", "");
            }
            else
            {
                // Passing false leaves the response running, so the rest of the page lifecycle
                // still executes.
                System.Web.HttpContext.Current.Response.Redirect("Login.aspx", false);
            }

        }
        catch (Exception)
        {
            // The session is emptied and abandoned before redirecting, so no stale user values
            // survive the failure.
            System.Web.HttpContext.Current.Session["username"] = "";
            System.Web.HttpContext.Current.Session.Clear();
            System.Web.HttpContext.Current.Session.Abandon();
            System.Web.HttpContext.Current.Response.Redirect("login.aspx", false);
        }
    }
}
