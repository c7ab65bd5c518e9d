/*
 * Drop-down editor that renders a text input and names ColorDropDownEdit as its client script
 * type; its rendering and script setup only defer to the base class.
 */
namespace Galbenia.Web.Script.UI
{
	public class ColorDropDownEdit: DropDownEditBase
	{				
		public ColorDropDownEdit()
		{
		}
		
		protected override string GetInputTypeName()
		{
			return "text";
		}
		
		protected override void EndRender (HtmlTextWriter writer)
		{
			base.EndRender (writer);
		}
		
		protected override string GetScriptTypeName()
		{
			return "ColorDropDownEdit";
		}
		
		protected override void InitScript ()
		{
			base.InitScript ();
		}
	}
}
