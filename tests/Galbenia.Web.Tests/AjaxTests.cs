/*
 * Drives the framework's Ajax web methods in-process, with no web server. Request plays the part
 * of the host's worker request, and Call builds an HttpContext on it. Call then asks
 * AjaxHandlerFactory for the handler of "<service>.ajax" with "/<method>" as path info, attaches a
 * session only when that handler asks for one, and runs it through its async begin/end pair. It
 * returns the response text and status. CalcService gives the methods whose rules the tests check:
 * JSON argument binding, validator attributes, unknown methods, session opt-in and the generated
 * client proxy script.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Galbenia.Web.Ajax;
using Galbenia.Web.Validation.Validators;
using Xunit;

namespace Galbenia.Web.Tests
{
    /// <summary>
    /// Found by its full type name in the ".ajax" path the private Call builds. The method to run
    /// is picked by the path info that follows that path.
    /// </summary>
    public class CalcService
    {
        [WebMethod]
        public int Add(int a, int b) { return a + b; }

        /// <summary>
        /// The NotNull and Length(1, 5) attributes are checked before the body runs. In CallRules a
        /// null name or the six-letter "robert" comes back with status 500 and the validator's
        /// message, while "bob" gets through.
        /// </summary>
        [WebMethod]
        public string Greet([NotNull] [Length(1, 5)] string name) { return "hi " + name; }

        /// <summary>
        /// Without EnableSession the handler doesn't ask for a session, so Call attaches none and
        /// CallRules expects false here.
        /// </summary>
        [WebMethod]
        public bool HasSession() { return HttpContext.Current.Session != null; }

        /// <summary>
        /// EnableSession makes the handler an IRequiresSessionState, so Call attaches a container
        /// and this returns true.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public bool HasSessionToo() { return HttpContext.Current.Session != null; }
    }

    public class AjaxTests
    {
        /// <summary>A request as ASP.NET hands it to a handler: method, file path + path info, body.</summary>
        internal sealed class Request : SimpleWorkerRequest
        {
            /// <summary>
            /// filePath is the ".ajax" or ".gspx" path that chooses the handler. pathInfo is the
            /// "/method" part after it.
            /// </summary>
            private readonly string filePath, pathInfo;
            private readonly byte[] body;
            private readonly string contentType;
            /// <summary>
            /// Starts at 200 and keeps the last code passed to SendStatus. Call reads the status
            /// from HttpResponse instead.
            /// </summary>
            internal int Status = 200;

            /// <summary>
            /// The base request gets "/" as the application path, the temp folder as its physical
            /// folder, the file path without its leading slash as the page, and an empty query
            /// string. The content type defaults to UTF-8 JSON, and the export test passes a form
            /// encoding instead.
            /// </summary>
            public Request(string filePath, string pathInfo, string body, TextWriter output, string contentType = "application/json; charset=utf-8")
                : base("/", Path.GetTempPath(), filePath.TrimStart('/'), "", output)
            {
                this.filePath = filePath;
                this.pathInfo = pathInfo;
                // A null body becomes zero bytes, so Content-Length is reported as "0".
                this.body = Encoding.UTF8.GetBytes(body ?? "");
                this.contentType = contentType;
            }

            /// <summary>
            /// Every request is a POST, both for the Ajax handler and for the form-posted export
            /// page.
            /// </summary>
            public override string GetHttpVerbName() { return "POST"; }
            /// <summary>
            /// Joins file path and path info, e.g. "/x/Svc.ajax" and "/Add" give "/x/Svc.ajax/Add".
            /// </summary>
            public override string GetUriPath() { return filePath + pathInfo; }
            public override string GetFilePath() { return filePath; }
            public override string GetPathInfo() { return pathInfo; }
            /// <summary>
            /// Only the length and the type come from this request; any other known header falls
            /// back to the base class.
            /// </summary>
            public override string GetKnownRequestHeader(int index)
            {
                if (index == HeaderContentLength) return body.Length.ToString();
                if (index == HeaderContentType) return contentType;
                return base.GetKnownRequestHeader(index);
            }
            /// <summary>
            /// The whole body is handed over at once and marked as entirely preloaded, so no
            /// further body read is needed.
            /// </summary>
            public override byte[] GetPreloadedEntityBody() { return body; }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
            public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }
            /// <summary>
            /// Collects the raw response bytes from both memory and file sends, so binary output
            /// such as an Excel workbook can be read back. The text writer given to the base only
            /// gets the memory sends.
            /// </summary>
            internal readonly MemoryStream Sent = new MemoryStream();
            public override void SendResponseFromMemory(byte[] data, int length) { Sent.Write(data, 0, length); base.SendResponseFromMemory(data, length); }
            public override void SendResponseFromFile(string filename, long offset, long length)
            {
                using (var file = File.OpenRead(filename))
                {
                    file.Position = offset;
                    // A negative length means up to the end of the file, e.g. length -1 at offset
                    // 10 of a 100-byte file reads 90 bytes.
                    byte[] data = new byte[length < 0 ? file.Length - offset : length];
                    file.Read(data, 0, data.Length);
                    Sent.Write(data, 0, data.Length);
                }
            }
        }

        /// <summary>
        /// Calls CalcService through "/" + this assembly's name +
        /// "/Galbenia.Web.Tests.CalcService.ajax".
        /// </summary>
        private static string Call(string method, string body, out int status)
        {
            return Call("/" + typeof(CalcService).Assembly.GetName().Name + "/Galbenia.Web.Tests.CalcService.ajax", method, body, out status);
        }

        /// <summary>
        /// Also used by the admin tests. It returns the response text and gives the response's
        /// status code through status.
        /// </summary>
        internal static string Call(string service, string method, string body, out int status)
        {
            var output = new StringWriter();
            var request = new Request(service, "/" + method, body, output);
            var context = new HttpContext(request);
            // Set before the factory runs, because web methods such as HasSession read
            // HttpContext.Current.
            HttpContext.Current = context;
            try
            {
                IHttpHandler handler = new AjaxHandlerFactory().GetHandler(context, "POST", context.Request.Url.ToString(), null);
                // The session is attached only for handlers marked IRequiresSessionState, and that
                // is what makes HasSession and HasSessionToo answer differently. The container is
                // a fresh in-process one with id "s1" and a 20-minute timeout.
                if (handler is IRequiresSessionState)
                {
                    SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s1",
                        new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
                }
                ((IHttpAsyncHandler)handler).EndProcessRequest(((IHttpAsyncHandler)handler).BeginProcessRequest(context, null, null));
                // Flushing pushes the buffered response to the worker request, so output holds the
                // whole answer before it is read.
                context.Response.Flush();
                status = context.Response.StatusCode;
                return output.ToString();
            }
            finally
            {
                // Cleared even when the handler throws, so a later call never starts from a stale
                // context.
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void WebMethodCalledWithJsonBody()
        {
            int status;
            string answer = Call("Add", "{\"a\": 2, \"b\": 40}", out status);
            Assert.True(status == 200, answer);
            // 2 + 40 comes back as {"result":42}.
            Assert.Contains("{\"result\":42}", answer);
        }
    
        /// <summary>
        /// The cases also cover an unknown method (404), a missing parameter (500), and "js", which
        /// returns the client proxy with onSuccess and onFailure callbacks.
        /// </summary>
        [Theory]
        [InlineData("Greet", "{\"name\": \"bob\"}", 200, "{\"result\":\"hi bob\"}")]
        [InlineData("Greet", "{\"name\": null}", 500, "“name”不能为空")]
        [InlineData("Greet", "{\"name\": \"robert\"}", 500, "“name”的长度必须在1到5之间")]
        [InlineData("Greet", "{}", 500, "missing value for parameter: 'name'")]
        [InlineData("Nothing", "{}", 404, "没有 Web 方法 Nothing")]
        [InlineData("HasSession", "{}", 200, "{\"result\":false}")]
        [InlineData("HasSessionToo", "{}", 200, "{\"result\":true}")]
        [InlineData("js", "", 200, "p.Add=function(a,b,onSuccess,onFailure)")]
        public void CallRules(string method, string body, int expectedStatus, string expected)
        {
            int status;
            string answer = Call(method, body, out status);
            Assert.True(status == expectedStatus, status + " " + answer);
            Assert.Contains(expected, answer);
        }
    
        /// <summary>
        /// Keeps the last data it was given, so the test can see what reached the logger.
        /// </summary>
        private sealed class InfoLogger : Galbenia.Web.Common.IClientInfoLogger
        {
            internal Galbenia.Web.Script.HashObject Data;
            public void LogClientInfo(Galbenia.Web.Script.HashObject data) { Data = data; }
        }

        [Fact]
        public void AdminServiceCalls()
        {
            int status;
            Assert.Contains("{\"result\":\"在线\"}", Call("/Galbenia.Web/Galbenia.Web.Admin.AdminService.ajax", "GetServerStatus", "{}", out status));
            var logger = new InfoLogger();
            // The logger is a static setting. It is reset in finally so that later calls don't log
            // to it.
            Galbenia.Web.Script.Settings.ClientInfoLogger = logger;
            try
            {
                // The nested "data" object is bound to the HashObject parameter the logger
                // receives.
                Call("/Galbenia.Web/Galbenia.Web.Admin.AdminService.ajax", "LogClientInfo", "{\"data\": {\"screen\": \"1920x1080\"}}", out status);
            }
            finally
            {
                Galbenia.Web.Script.Settings.ClientInfoLogger = null;
            }
            Assert.Equal(200, status);
            Assert.Equal("1920x1080", logger.Data["screen"]);
        }
    }
}
