/*
 * Drop-down grid column whose client script type is ColorDropDownColumn and which adds a color
 * property, white by default, to the base script settings.
 */
namespace Galbenia.Web.Script.UI
{
	public class ColorDropDownColumn : DropDownColumnBase
	{
		private string color;
		public string Color 
		{
			get { return color; }
			set { color = value; }
		}

		public ColorDropDownColumn()
		{
			Color = "#FFFFFF";
		}

		protected override string GetScriptTypeName()
		{
			return "ColorDropDownColumn";
		}

		protected override void InitScript()
		{
			base.InitScript();
			AddScriptProperty("color", Color, 0);
		}
	} 

}
