namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Base of the extended (block, chart, media) controls.
    /// </summary>
    public abstract class WebControlEx : WebControl
    {
    }
}
