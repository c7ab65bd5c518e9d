namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// <c>PopupBlock</c> is used to create pop-ups which interact with other web controls on the client.
    /// </summary>
    [ChildType(TypeName = "Control")]
    public class PopupBlock : BlockEx
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PopupBlock()
        {
            // Layout support is turned off for pop-ups, as for HintBlock.
            this.supportsLayout = false;
        }

        protected override string GetScriptTypeName()
        {
            return "PopupBlock";
        }
    }
}
