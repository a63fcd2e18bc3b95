/*
 * Reads and writes the state of the request being served through HttpContext.Current: session
 * values by key, the current URL with one query value replaced, and copies of the request items
 * and query string. Every member reads HttpContext.Current, so it throws outside a request, and
 * the session members also need session state added to that context.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Web;
using Sollevex.Data;

namespace Sollevex
{
    /// <summary>
    /// The request being served, read from HttpContext.Current.
    /// </summary>
    public static class Current
    {
        public static void Session(string Key, object Value)
        {
            HttpContext.Current.Session[Key] = Value;
        }
        public static object Session(string Key)
        {
            return HttpContext.Current.Session[Key];
        }
        /// <summary>
        /// The current page's path with the query value Name set to Value; the other query values
        /// are kept.
        /// </summary>
        public static string FilterUrl(string Name, string Value)
        {
            HttpRequest Request = HttpContext.Current.Request;
            // Request.QueryString is read-only, so its text is parsed again into a writable
            // collection whose ToString URL-encodes the values; for /list.aspx?PageId=2,
            // FilterUrl("PageId", "3") gives /list.aspx?PageId=3.
            NameValueCollection Query = HttpUtility.ParseQueryString(Request.QueryString.ToString());
            Query[Name] = Value;
            return Request.Path + "?" + Query.ToString();
        }
        public static IHash Items
        {
            get
            {
                IHash Hash = new IHash();
                foreach (DictionaryEntry Entry in HttpContext.Current.Items)
                {
                    Hash[Entry.Key] = Entry.Value;
                }
                return Hash;
            }
        }
        public static IHash Querys
        {
            get
            {
                NameValueCollection Query = HttpContext.Current.Request.QueryString;
                IHash Hash = new IHash();
                foreach (string Key in Query.AllKeys)
                {
                    // A query part without an equals sign is listed under a null key, which is
                    // skipped here.
                    if (Key != null)
                    {
                        Hash[Key] = Query[Key];
                    }
                }
                return Hash;
            }
        }
    }
}
