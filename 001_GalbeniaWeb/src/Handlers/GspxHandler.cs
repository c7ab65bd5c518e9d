using System;
using System.Text;
using System.Web;
using System.Web.SessionState;
using Galbenia.Logging;
using Galbenia.Web.Configuration;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Internal;

namespace Galbenia.Web.Handlers
{
    /// <summary>
    /// Renders a .gspx page: finds its script, makes its controller and lets it fill the
    /// page's variables (Initialize), then runs the script and sends the HTML in the pages'
    /// encoding. A missing script is a 404; a script error a 500 with the error and its location.
    /// </summary>
    public class GspxHandler : IHttpHandler, IRequiresSessionState
    {
        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            Platform.Init();
            HttpResponse response = context.Response;
            PageInfo pageInfo = new PageInfo(context.Request.AppRelativeCurrentExecutionFilePath);
            response.ContentEncoding = Encoding.GetEncoding(GalbeniaWebSection.ApplicationSettings.DefaultEncodingName);
            response.ContentType = "text/html";
            string html;
            try
            {
                TagScript script = TagScript.Load(pageInfo);
                if (script == null)
                {
                    response.StatusCode = 404;
                    response.Write("Not found: " + HttpUtility.HtmlEncode(pageInfo.ScriptPath));
                    return;
                }
                html = Render(context, pageInfo, script);
            }
            catch (Exception e)
            {
                Log.Error("页面 " + pageInfo.ScriptPath + " 出错", e);
                response.StatusCode = 500;
                response.Write("<!DOCTYPE html><html><body><pre>" + HttpUtility.HtmlEncode(e.Message) + "</pre></body></html>");
                return;
            }
            response.Write(html);
        }

        /// <summary>Runs the page's controller and script; used by the handler and by pages run in code.</summary>
        public static string Render(HttpContext context, PageInfo pageInfo, TagScript script)
        {
            ScriptContext scriptContext = new ScriptContext(context, pageInfo);
            Page page = pageInfo.Controller as Page;
            if (page != null)
            {
                page.Context = scriptContext;
                page.Initialize();
            }
            StringBuilder builder = new StringBuilder();
            HtmlTextWriter writer = new HtmlTextWriter(builder, GalbeniaWebSection.ApplicationSettings.EnableDebugJs);
            script.Run(scriptContext, writer);
            return writer.Buffer;
        }
    }
}
