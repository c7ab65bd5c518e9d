/*
 * Renders a checkbox input wrapped in a div with class ChkBoxStyle and wires an OnChange script
 * handler.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 外观类似网页元素 CheckBox
    /// </summary>
    public class DataCheckBox : DataControl
    {
        private string _onChange;

        public string OnChange { get { return _onChange; } set { _onChange = value; } }

        protected override string GetScriptTypeName()  
        {   
            return "DataCheckBox";
        }

        public override void RegisterInitScript( HtmlTextWriter writer )
        {
            // base.RegisterInitScript runs InitScript first, so the change handler is added after
            // the common script properties.
            base.RegisterInitScript( writer );
            AddScriptEvent( "change", OnChange );
        }

        protected override void BeginRender( HtmlTextWriter writer )
        {
            writer.WriteBeginDiv();
            writer.WriteClassAttribute( "ChkBoxStyle" );

            writer.WriteBeginInput();
            writer.WriteTypeAttribute( "checkbox" );
        }

        protected override void EndRender( HtmlTextWriter writer )
        {
            base.EndRender( writer );
            writer.WriteEndTag(); // end of input

            writer.WriteEndTag(); // end of div
        }
    }
}
