using System.IO;
using System.Web;
using System.Web.SessionState;

namespace Sollevex.Tests
{
    /// <summary>
    /// Makes the HttpContext that ASP.NET hands a page: a request, a response and an in-process
    /// session, set as HttpContext.Current.
    /// </summary>
    public static class Web
    {
        public static HttpContext Request(string Query)
        {
            HttpContext Context = new HttpContext(new HttpRequest("list.aspx", "http://localhost/list.aspx", Query), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(Context, new HttpSessionStateContainer("session", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = Context;
            return Context;
        }
    }
}
