/*
 * Runs another script as a nested page part. RunTag builds a fresh ScriptContext for the target,
 * with stage RunPagePart and the outer page's root tag. It hands that context to the target's Page
 * controller and initialises it, then runs the script into the same writer. ResolvePath and
 * LoadScript, which IncludeTag also calls, turn a Src into a script path and load the script,
 * throwing when none is found.
 */
using Galbenia.Web.Script.Internal;

namespace Galbenia.Web.Script.Core
{
    /// <summary>
    /// &lt;Run Src="part.gspx"/&gt;: runs another page, with its own controller and variables, as a
    /// part of this page (PageStage.RunPagePart: its &lt;Page&gt; writes a div and hands its scripts
    /// to this page).
    /// </summary>
    public class RunTag : Tag
    {
        private string src;

        public override void DoTag(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(src))
            {
                throw new MissingAttributeException("Src");
            }
            PageInfo pageInfo = new PageInfo(ResolvePath(context, src));
            TagScript script = LoadScript(pageInfo);
            ScriptContext partContext = new ScriptContext(context.HttpContext, pageInfo);
            partContext.PageStage = PageStage.RunPagePart;
            // Sharing the root tag lets tags inside the part reach the outer PageTag; MakeSkin,
            // for example, sets its SkinName through context.RootTag.
            partContext.RootTag = context.RootTag;
            Page page = pageInfo.Controller as Page;
            if (page != null)
            {
                // Context is set before Initialize is called; a controller that is not a Page gets
                // neither step.
                page.Context = partContext;
                page.Initialize();
            }
            script.Run(partContext, writer);
        }

        public string Src
        {
            get { return src; }
            set { src = value; }
        }

        internal static string ResolvePath(ScriptContext context, string src)
        {
            // A "~/" prefix is only stripped, which leaves a path from the site root.
            if (src.StartsWith("~/"))
            {
                return src.Substring(2);
            }
            // Any other Src is relative to the current script's folder: in "admin/list.gspx",
            // "edit.gspx" gives "admin/edit.gspx". With no slash or no PageInfo, LastIndexOf gives
            // -1, so the Src is used unchanged.
            string current = context.PageInfo != null ? context.PageInfo.ScriptPath : string.Empty;
            return current.Substring(0, current.LastIndexOf('/') + 1) + src;
        }

        internal static TagScript LoadScript(string scriptPath)
        {
            return LoadScript(new PageInfo(scriptPath));
        }

        internal static TagScript LoadScript(PageInfo pageInfo)
        {
            TagScript script = TagScript.Load(pageInfo);
            if (script == null)
            {
                throw new ScriptTagException("找不到脚本 " + pageInfo.ScriptPath);
            }
            return script;
        }
    }
}
