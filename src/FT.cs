/*
 * Gives pages the current request's combined fields, the signed-in user kept in session state, and
 * an append-only text error log under the application root. The request and session helpers read
 * HttpContext.Current, so they need a request in progress.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Web;

namespace FT
{
    public static class RequestManager
    {
        // The query-string and form fields of the current request in one collection.
        public static NameValueCollection GetNameValueCollection()
        {
            HttpRequest oRequest = HttpContext.Current.Request;
            NameValueCollection oNVC = new NameValueCollection(oRequest.QueryString);
            // A key present in both parts keeps both values, query value first: query a=1 and form
            // a=2 make Get("a") return "1,2".
            oNVC.Add(oRequest.Form);
            return oNVC;
        }
    }

    public static class SessionManager
    {
        public const string LOGGEDIN_USER = "LoggedinUser";

        // The signed-in user, or null when nobody signed in.
        public static LoggedinUser GetLoggedinUser
        {
            // The as cast yields null both when the key is absent and when it holds an object of
            // another type.
            get { return HttpContext.Current.Session[LOGGEDIN_USER] as LoggedinUser; }
        }
    }

    public class LoggedinUser
    {
        public string UserUniqueId { get; set; }
        public int XPlazaGroupId { get; set; }
        public UserInfo UserInfo { get; set; }
    }

    public class UserInfo
    {
        public string MFConString { get; set; }
    }

    public static class ErrorLog
    {
        // Appends one entry to App_Data/ErrorLog.txt under the application root.
        public static void WriteLog(string strPage, string strMethod, bool bStackTrace, Exception ex)
        {
            string strDir = Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data");
            // Does nothing when the folder already exists.
            Directory.CreateDirectory(strDir);
            // Timestamp, page, method and message go on one line, and the stack trace follows on
            // its own line only when bStackTrace is set.
            File.AppendAllText(Path.Combine(strDir, "ErrorLog.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + strPage + " " +
                strMethod + ": " + ex.Message + Environment.NewLine + (bStackTrace ? ex.StackTrace + Environment.NewLine : string.Empty));
        }
    }
}
