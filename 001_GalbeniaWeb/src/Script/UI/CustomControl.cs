/*
 * Base for clickable data controls: a non-empty OnClick becomes a client click handler and gives
 * the element a pointer cursor, added after the base has written class and _id.
 */
using Galbenia.Web.Html;

namespace Galbenia.Web.Script.UI
{
    public abstract class CustomControl : DataControl
    {
        private string _onClick;

        public string OnClick { get { return _onClick; } set { _onClick = value; } }

        protected override void Render( HtmlTextWriter writer )
        {
            base.Render( writer );

            if ( !string.IsNullOrEmpty( OnClick ) )
            {
                Style.Cursor = "pointer";
            }
        }

        protected override void InitScript()
        {
            base.InitScript();
            AddScriptEvent( "click", OnClick );
        }
    }
}
