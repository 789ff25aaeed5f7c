/*
 * Integration tests run against a locally started site. A hand-over URL with user and customer
 * values must sign the visitor in, set an auth cookie and show those values in hidden fields. The
 * cookie alone must later restore the same fields. An empty user name must redirect to a login
 * form that submits back to the dashboard.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Xunit;

// Starts ./start.sh once for all tests, waits until the site answers and stops its whole process tree at the end.
public class SiteFixture : IDisposable
{
    /// <summary>
    /// The script is run from four directories above the test run's working directory.
    /// </summary>
    private readonly Process _site = Process.Start(new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = "../../../.." });

    public SiteFixture()
    {
        // Polls about once a second for up to 120 tries, and any status below 500 counts as ready.
        // Refused connections are ignored, and after the last try the constructor returns anyway.
        for (int i = 0; i < 120; i++, Thread.Sleep(1000))
            try { if ((int)DashboardTests.Get("Login.aspx").StatusCode < 500) return; } catch (HttpRequestException) { }
    }

    public void Dispose() => _site.Kill(true);
}

public class DashboardTests : IClassFixture<SiteFixture>
{
    private const string HandOver = "dashboard.aspx?UserName=jdoe&UserID=7&GUID=3f2a-11&Customer_ID=42&Customer_Name=Acme%20Ltd&AppMode=Live";

    /// <summary>
    /// Redirects are not followed, so a test can check the 302 and its Location. Cookies are not
    /// stored, so each request carries only the cookie passed in.
    /// </summary>
    private static readonly HttpClient Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false });

    internal static HttpResponseMessage Get(string path, string cookie = null)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1:8080/" + path.TrimStart('/'));
        if (cookie != null) request.Headers.Add("Cookie", cookie);
        return Client.Send(request);
    }

    private static string Body(HttpResponseMessage response) => new StreamReader(response.Content.ReadAsStream()).ReadToEnd();

    /// <summary>
    /// Takes the name=value part of each Set-Cookie header and needs exactly one auth cookie longer
    /// than 20 characters; otherwise the call throws and the test fails.
    /// </summary>
    private static string AuthCookie(HttpResponseMessage response) =>
        response.Headers.GetValues("Set-Cookie").Select(c => c.Split(';')[0]).Single(c => c.StartsWith(".MONOAUTH=") && c.Length > 20);

    private static void AssertFields(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        string html = Body(response);
        // The expected Acme Ltd shows that the %20 in the URL was decoded.
        foreach (string field in new[] { "UserName\" value=\"jdoe", "UserId\" value=\"7", "GUID\" value=\"3f2a-11",
                     "Customer_ID\" value=\"42", "Customer_Name\" value=\"Acme Ltd", "AppMode\" value=\"Live" })
            Assert.Contains("$hdf" + field + "\"", html);
    }

    [Fact]
    public void HandOverSignsInAndFillsTheFields()
    {
        var response = Get(HandOver);
        // Called only so that a missing or duplicated auth cookie fails the test.
        AuthCookie(response);
        AssertFields(response);
    }

    [Fact]
    public void ReturnVisitFillsTheFieldsFromTheTicket() => AssertFields(Get("dashboard.aspx", AuthCookie(Get(HandOver))));

    [Fact]
    public void VisitorWithoutSignInGoesToTheLoginForm()
    {
        // Only the user name is blanked, and the test expects that alone to trigger the redirect.
        var response = Get(HandOver.Replace("UserName=jdoe", "UserName="));
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        Assert.Equal("/Login.aspx", response.Headers.Location.OriginalString);
        var login = Get(response.Headers.Location.OriginalString);
        Assert.Equal(HttpStatusCode.OK, login.StatusCode);
        Assert.Contains("<form method=\"get\" action=\"dashboard.aspx\">", Body(login));
    }
}
