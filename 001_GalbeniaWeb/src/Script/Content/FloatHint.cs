namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// A &lt;div&gt; around its body.
    /// </summary>
    public class FloatHint : Group
    {
    }
}
