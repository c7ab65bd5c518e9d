/*
 * Block control whose client script type name and CSS class are both "InnerBlock"; rendering comes
 * from BlockEx.
 */
namespace Galbenia.Web.Script.UI
{
    [ChildType(TypeName="Control")]
    public class InnerBlock : BlockEx
    {
        protected override string GetScriptTypeName()
        {
            return "InnerBlock";
        }
        protected override string GetCssClass()
        {
            return "InnerBlock";
        }
    }
}
