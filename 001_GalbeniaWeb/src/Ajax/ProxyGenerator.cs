/*
 * Emits JavaScript that defines one XMLHttpRequest helper on window, then one object per service
 * whose functions post their arguments to servicePath/MethodName as a JSON object keyed by
 * parameter name. This matches what AjaxAsyncHandler reads: the argument keys are the .NET
 * parameter names. A reply counts as success only when the status is 200 and the reply has no
 * "error" key.
 */
using System.Reflection;
using System.Text;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// The client proxy of a web service: an object at the type's full name (the page's
    /// ControllerName) whose functions, and its _staticInstance's, call the methods:
    /// <c>Namespace.Type.Method(arg1, ..., onSuccess, onFailure)</c>.
    /// A [NeedSyncProxy] method is called synchronously and returns its result.
    /// </summary>
    internal static class ProxyGenerator
    {
        /// <summary>
        /// The helper is defined only once per page, so several proxies share it. A sync call
        /// returns the result, or throws when no onFailure is given. A reply that cannot be parsed
        /// becomes an error carrying the status text.
        /// </summary>
        private const string Invoke =
            "if(!window.__galbeniaAjax){window.__galbeniaAjax=function(url,params,sync,onSuccess,onFailure){" +
            "var x=new XMLHttpRequest();x.open('POST',url,!sync);x.setRequestHeader('Content-Type','application/json; charset=utf-8');" +
            "var result;var done=function(){var r;try{r=JSON.parse(x.responseText);}catch(e){r={error:x.statusText||'network error'};}" +
            "if(x.status==200&&r&&!('error' in r)){result=r.result;if(onSuccess)onSuccess(r.result);}" +
            "else{if(onFailure)onFailure(r.error);else throw new Error(r.error);}};" +
            "if(!sync){x.onreadystatechange=function(){if(x.readyState==4)done();};}" +
            "x.send(JSON.stringify(params));if(sync){done();return result;}};}\n";

        internal static string GetClientProxyScript(WebServiceData data, string servicePath)
        {
            JavaScriptSerializer serializer = data.Serializer;
            var script = new StringBuilder(Invoke);
            string name = data.Type.FullName;
            // Strings placed into the script go through the serializer, so they arrive as quoted
            // JavaScript literals.
            script.Append("(function(){var u=").Append(serializer.Serialize(servicePath + "/")).Append(";var p={};\n");
            foreach (WebServiceMethodData method in data.Methods)
            {
                ParameterInfo[] parameters = method.MethodInfo.GetParameters();
                bool sync = method.MethodInfo.IsDefined(typeof(NeedSyncProxyAttribute), true);
                script.Append("p.").Append(method.MethodName).Append("=function(");
                foreach (ParameterInfo parameter in parameters)
                {
                    script.Append(parameter.Name).Append(',');
                }
                script.Append("onSuccess,onFailure){return window.__galbeniaAjax(u+").Append(serializer.Serialize(method.MethodName)).Append(",{");
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (i > 0) script.Append(',');
                    script.Append(serializer.Serialize(parameters[i].Name)).Append(':').Append(parameters[i].Name);
                }
                script.Append("},").Append(sync ? "true" : "false").Append(",onSuccess,onFailure);};\n");
            }
            // The namespace path is built as needed: for "Shop.Orders.OrderService",
            // window.Shop.Orders is created if absent and OrderService is set to a function object
            // carrying the methods.
            script.Append("var c=function(){};for(var k in p){c[k]=p[k];}c._staticInstance=p;c._path=u;")
                .Append("var n=").Append(serializer.Serialize(name)).Append(".split('.'),o=window;")
                .Append("for(var i=0;i<n.length-1;i++){o=o[n[i]]=o[n[i]]||{};}o[n[n.length-1]]=c;})();\n");
            return script.ToString();
        }
    }
}
