/*
 * Text-style data controls that share one renderer. Each writes its Text into a span, or into an
 * anchor when OnClick is set, uses Hint as the title and sends the text to the client script. All
 * three subclasses use the DataText CSS class. They differ only in script type name, and DataText
 * also sends two extra properties.
 */
namespace Galbenia.Web.Script.UI
{
    public abstract class CustomText : CustomControl
    {
        private string _text;

        protected override string GetCssClass()
        {
            return "DataText";
        }

        protected override void BeginRender( HtmlTextWriter writer )
        {
            // OnClick 存在时需要自动生成一个超链接
            if ( !string.IsNullOrEmpty( OnClick ) )
            {
                // The href "javascript:;" makes the anchor clickable without navigating; the click
                // itself is wired by CustomControl.InitScript.
                writer.WriteBeginA();
                writer.WriteHrefAttribute( "javascript:;" );
            }
            else
                writer.WriteBeginSpan();
        }

        protected override void EndRender( HtmlTextWriter writer )
        {
            base.EndRender( writer );
            if ( !string.IsNullOrEmpty( Hint ) ) writer.WriteTitleAttribute( Hint );

            writer.WriteText( Text );
            writer.WriteEndTag(); // end of a or span
        }

        protected override void InitScript()
        {
            base.InitScript();
            AddScriptProperty( "text", Text );
        }

        public string Text { get { return _text; } set { _text = value; } }
    }

    public class DataIndex : CustomText
    {
        protected override string GetScriptTypeName()  
        {   
            return "DataIndex";
        }

        /// <summary>
        /// Adds nothing beyond CustomText's script setup.
        /// </summary>
        protected override void InitScript()
        {
            base.InitScript();
        }
    }

    public class DataText : CustomText
    {
        private string _dataHintField;
        private bool _isMemo;

        protected override string GetScriptTypeName()
        {
            return "DataText";
        }

        protected override void InitScript()
        {
            base.InitScript();
            AddScriptProperty( "dataHintField", DataHintField );
            AddScriptProperty( "isMemo", IsMemo );
        }

        public string DataHintField { get { return _dataHintField; } set { _dataHintField = value; } }
        public bool IsMemo { get { return _isMemo; } set { _isMemo = value; } } // 当内存的文本较长时需要设置该参数
    }

    public class DataNumber : CustomText
    {
        protected override string GetScriptTypeName()
        {
            return "DataNumber";
        }
    }
}
