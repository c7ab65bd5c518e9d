/*
 * Answers Ajax calls to web service types. The request path picks an assembly and a type, the path
 * info picks a method or the proxy script, and the posted JSON goes as raw parameters to that
 * method's data, which makes the call. Failures come back as JSON with a status code: 404 for an
 * unknown type or method, 401 for a missing login, and 500 for a failing call. The asynchronous
 * entry points run the same synchronous work and hand back a result that is already complete.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using Galbenia.Web.Script;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// Serves <c>&lt;AppRoot&gt;&lt;assembly&gt;/&lt;Type&gt;.ajax/&lt;Method&gt;</c>: the posted JSON object
    /// gives the arguments by name; the answer is
    /// <c>{"result": value}</c>, or status 500 with <c>{"error": message}</c>.
    /// <c>.../&lt;Type&gt;.ajax/js</c> is the type's client proxy.
    /// </summary>
    public class AjaxAsyncHandler : IHttpAsyncHandler
    {
        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            HttpResponse response = context.Response;
            // UTF-8 and no-cache are set before any branch, so they apply to the proxy script and
            // to every error as well.
            response.ContentEncoding = Encoding.UTF8;
            response.Cache.SetCacheability(HttpCacheability.NoCache);
            WebServiceData data;
            string methodName;
            try
            {
                // FilePath stops at the ".ajax" segment and PathInfo holds the rest, so "/Save"
                // becomes "Save". A missing assembly or type throws here and ends as a 404
                // carrying the exception's message.
                data = WebServiceData.GetWebServiceData(ResolveType(context.Request.FilePath));
                methodName = context.Request.PathInfo.Trim('/');
            }
            catch (Exception ex)
            {
                WriteError(response, 404, ex.Message, data: null);
                return;
            }
            // The lowercase "js" is tested before the method lookup, so this exact spelling always
            // serves the proxy, even if the type has a web method of that name.
            if (methodName == "js")
            {
                response.ContentType = "application/x-javascript";
                response.Write(ProxyGenerator.GetClientProxyScript(data, context.Request.FilePath));
                return;
            }
            WebServiceMethodData method = data.GetMethodData(methodName);
            if (method == null)
            {
                WriteError(response, 404, string.Format("{0} 没有 Web 方法 {1}", data.Type.Name, methodName), data);
                return;
            }
            response.ContentType = "application/json";
            // Login is judged only by the profile key in session; when the request has no session
            // state, Session is null and a NeedLogin call gets 401.
            if (method.NeedLogin && (context.Session == null || context.Session[Settings.ProfileKeySessionVarName] == null))
            {
                WriteError(response, 401, "请先登录", data);
                return;
            }
            try
            {
                IDictionary<string, object> rawParams = ReadParams(context.Request, data.Serializer);
                // Instance methods get a new object on each call, which needs a public
                // parameterless constructor; static methods are called with a null target.
                object target = method.IsStatic ? null : Activator.CreateInstance(data.Type);
                long elapsed = -1;
                object result = method.CallMethodFromRawParams(target, rawParams, ref elapsed);
                WriteResult(response, result, data);
            }
            catch (Exception ex)
            {
                // Reflection wraps the method's own exception in TargetInvocationException;
                // unwrapping lets the client see the method's message instead of the wrapper's.
                while ((ex is TargetInvocationException) && ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }
                // A thread abort, as raised by Response.End, is rethrown so that it does not
                // become a 500 answer.
                if (ex is ThreadAbortException)
                {
                    throw;
                }
                var custom = ex as ICustomException;
                // An ICustomException is answered as an ordinary result with status 200, with its
                // ReturnValue in place of the method's return value.
                if (custom != null)
                {
                    WriteResult(response, custom.ReturnValue, data);
                    return;
                }
                WriteError(response, 500, ex.Message, data);
            }
        }

        /// <summary>
        /// Begin does all the work itself: an exception is stored on the result, the callback runs
        /// before Begin returns, and EndProcessRequest rethrows it as a 500 HttpException.
        /// </summary>
        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
        {
            var result = new CompletedResult(extraData);
            try
            {
                ProcessRequest(context);
            }
            catch (Exception ex)
            {
                result.Error = ex;
            }
            if (cb != null)
            {
                cb(result);
            }
            return result;
        }

        public void EndProcessRequest(IAsyncResult result)
        {
            var completed = result as CompletedResult;
            if (completed != null && completed.Error != null)
            {
                throw new HttpException(500, completed.Error.Message, completed.Error);
            }
        }

        /// <summary>
        /// The type named by the last segment before ".ajax", in the assembly named by the segment
        /// before it; a short name is looked up among the assembly's types.
        /// </summary>
        internal static Type ResolveType(string filePath)
        {
            // For "/app/Shop.Core/Shop.Core.Orders.OrderService.ajax", the assembly is "Shop.Core"
            // and GetType finds "Shop.Core.Orders.OrderService" ignoring case; for
            // ".../Shop.Core/OrderService.ajax", GetType fails and the loop takes the first public
            // type named "OrderService".
            string[] parts = filePath.Split('/');
            if (parts.Length < 2 || !parts[parts.Length - 1].EndsWith(".ajax", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("无效的 Ajax 地址 " + filePath);
            }
            string typeName = parts[parts.Length - 1];
            typeName = typeName.Substring(0, typeName.Length - ".ajax".Length);
            Assembly assembly = Assembly.Load(parts[parts.Length - 2]);
            Type type = assembly.GetType(typeName, false, true);
            if (type == null)
            {
                foreach (Type t in assembly.GetTypes())
                {
                    if (string.Equals(t.Name, typeName, StringComparison.OrdinalIgnoreCase) && t.IsPublic)
                    {
                        type = t;
                        break;
                    }
                }
            }
            if (type == null)
            {
                throw new InvalidOperationException(string.Format("程序集 {0} 中找不到类型 {1}", assembly.GetName().Name, typeName));
            }
            return type;
        }

        private static IDictionary<string, object> ReadParams(HttpRequest request, JavaScriptSerializer serializer)
        {
            string body;
            // The whole body is read as UTF-8. A blank body means no arguments, while a JSON
            // array, string or number fails the cast and ends as a 500.
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            return string.IsNullOrWhiteSpace(body) ? new HashObject() : (IDictionary<string, object>)serializer.DeserializeObject(body);
        }

        private static void WriteResult(HttpResponse response, object result, WebServiceData data)
        {
            var answer = new Dictionary<string, object> { { "result", result } };
            response.Write(data.Serializer.Serialize(answer));
        }

        private static void WriteError(HttpResponse response, int status, string message, WebServiceData data)
        {
            response.StatusCode = status;
            // TrySkipIisCustomErrors keeps IIS from replacing this JSON body with its own page for
            // the status code.
            response.TrySkipIisCustomErrors = true;
            response.ContentType = "application/json";
            // data is null only when the type could not be resolved, so a new serializer is made
            // here.
            JavaScriptSerializer serializer = data != null ? data.Serializer : JavaScriptSerializer.CreateInstance();
            response.Write(serializer.Serialize(new Dictionary<string, object> { { "error", message } }));
        }

        /// <summary>
        /// IsCompleted and CompletedSynchronously are always true, and the wait handle is created
        /// on first access already signaled.
        /// </summary>
        private sealed class CompletedResult : IAsyncResult
        {
            private readonly object state;
            private ManualResetEvent waitHandle;

            internal CompletedResult(object state)
            {
                this.state = state;
            }

            internal Exception Error;

            public object AsyncState { get { return state; } }

            public WaitHandle AsyncWaitHandle
            {
                get { return waitHandle ?? (waitHandle = new ManualResetEvent(true)); }
            }

            public bool CompletedSynchronously { get { return true; } }

            public bool IsCompleted { get { return true; } }
        }
    }
}
