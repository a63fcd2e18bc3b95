using System;
using System.Web;
using System.Web.SessionState;
using Sollevex.Data;

namespace Sollevex.Example
{
    /// <summary>
    /// Uses the library as a page of a site does. Only the host's part, the request, response and
    /// session that ASP.NET hands a page, is made here.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // Read before the request is made: under Mono, System.Web takes over the configuration
            // once a request exists, and outside a web host it finds no site to read it from.
            string Connection = CShortcut.ConnectionString("Sollevex");

            HttpContext Context = new HttpContext(new HttpRequest("list.aspx", "http://localhost/list.aspx", "PageId=2"), new HttpResponse(Console.Out));
            SessionStateUtility.AddHttpSessionStateToContext(Context, new HttpSessionStateContainer("example", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = Context;
            Console.WriteLine("Request: " + Context.Request.Path + "?" + Context.Request.QueryString);

            int Affected;
            using (SqlProvider Provider = new SqlProvider(Connection))
            {
                // The stand-in runs each statement on SQLite, so the table is written in its dialect.
                Provider.RunText("Create Table People ([Id] INTEGER PRIMARY KEY AUTOINCREMENT, [Name] NVARCHAR(50) NOT NULL, [Age] INT)", out Affected);
            }
            foreach (string Person in new[] { "Name=Ann,Age=31", "Name=Bo,Age=25", "Name=Cy,Age=47", "Name=Di,Age=38", "Name=Ed,Age=29", "Name=Flo,Age=52", "Name=Gus,Age=33" })
            {
                CShortcut.Insert(Connection, CShortcut.ProviderType.Sql, "People", Person);
            }
            Console.WriteLine("Inserted 7 people.");

            CTable Page;
            CShortcut.List(Connection, CShortcut.ProviderType.Sql, "People", Base.ToInt(Context.Request.QueryString["PageId"]), 3, out Page, "*", true, "[Id] asc");
            Console.WriteLine("Page " + Page.PageId + " of " + Page.PageCount + ", " + Page.RecordCount + " people:");
            foreach (CHash Row in Page.Rows)
            {
                Console.WriteLine("  " + Row.GetInt("Id") + " " + Row.GetString("Name") + " " + Row.GetInt("Age"));
            }
            Page.ToPagesHTML(CTable.PageMode.Link, "PageId");
            Console.Write(Page.PagesHTML);

            CResult.CurrentResult(new CResult(1, "7 people saved"));
            CResult Result = CResult.CurrentResult(0, "nothing stored", true);
            Console.WriteLine("Result passed on through the session: " + Result.Result + " " + Result.Message);
        }
    }
}
