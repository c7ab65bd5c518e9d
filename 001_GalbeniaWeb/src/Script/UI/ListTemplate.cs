/*
 * Holds the item markup of a ListView. It renders as a hidden UI_ListItem div enclosing a
 * UI_ListLayout div with the tag's body.
 */
using System;

namespace Galbenia.Web.Script.UI
{
    [ChildType( new Type[] { }, TypeName = "Control" )]
    public class ListTemplate : WebControl
    {
        public override void DoTag( HtmlTextWriter writer )
        {
            // Only the direct parent is checked; a ListView subclass also qualifies, and any other
            // parent throws ScriptTagException.
            if ( !typeof( ListView ).IsAssignableFrom( this.parent.GetType() ) )
                throw new ScriptTagException( "请把 <ListTemplate> 标签放到 <ListView>或 标签内" );

            base.DoTag( writer );
        }

        protected override string GetCssClass()
        {
            return "UI_ListItem";
        }

        protected override void BeginRender( HtmlTextWriter writer )
        {
            base.BeginRender( writer );
            writer.WriteBeginDiv();
        }

        protected override void EndRender( HtmlTextWriter writer )
        {
            // Hidden is set before base.EndRender runs.
            Style.Visible = false;
            base.EndRender( writer );

            writer.WriteBeginDiv();
            writer.WriteClassAttribute( "UI_ListLayout" );
            this.InvokeBody( writer );
            writer.WriteEndTag();

            writer.WriteEndTag(); // end of panel
        }
    }
}
