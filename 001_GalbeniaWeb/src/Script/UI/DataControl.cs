/*
 * Base for controls bound inside a ListView. While its tag runs, each control registers itself
 * with the enclosing ListView, and that list later gathers every registered control's create
 * parameters into its own script. The control writes a combined CSS class and an _id attribute
 * holding ClientID, and its script setup is InitScript alone.
 */
using Galbenia.Web.Html;

namespace Galbenia.Web.Script.UI
{
    public abstract class DataControl : WebControl
    {
        public override void DoTag( HtmlTextWriter writer )
        {
            ListView view = GetParentTag();
            view.AddControl( this );
            base.DoTag( writer );
        }

        protected override void Render( HtmlTextWriter writer )
        {
            writer.WriteClassAttribute( HtmlUtils.JoinCssClass( GetCssClass(), CssClass ) );
            writer.WriteAttribute( "_id", ClientID );
        }

        public override void RegisterInitScript( HtmlTextWriter writer )
        {
            // base.RegisterInitScript is not called; subclasses extend InitScript or add to this
            // method after calling it.
            InitScript();
        }

        protected ListView GetParentTag()
        {
            ListView view = (ListView)FindAncestorWithType( typeof( ListView ) );
            if ( view == null )
                throw new ScriptTagException( "This tag must be enclosed inside a ListView tag" );
            return view;
        }

        protected override void GetOtherParams( IHashObject answer )
        {
            answer["id"] = ClientID;
        }
    }
}
