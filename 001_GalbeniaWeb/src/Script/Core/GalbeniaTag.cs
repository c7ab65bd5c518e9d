namespace Galbenia.Web.Script.Core
{
    /// <summary>
    /// &lt;Galbenia&gt;: the root of a script that is not a whole page (an included part); writes its body.
    /// </summary>
    public class GalbeniaTag : Tag
    {
        public override void DoTag(HtmlTextWriter writer)
        {
            InvokeBody(writer);
        }
    }
}
