/*
 * Content control rendered as a div. Its direction, delayTime, stepTime and step are handed to the
 * script object in InitScript, and overflow is forced to hidden at render time. Setting Align
 * floats the div and makes a CustomBlock parent force clearing.
 */
namespace Galbenia.Web.Script.Content
{
	[ChildType(TypeName = "Control")]
	public class RollBlock : ContentControl
	{
		protected override string GetScriptTypeName() { return "RollBlock"; }
		protected override void InitScript()
		{
			base.InitScript();
			AddScriptProperty("direction", direction, RollDirection.Up);
			AddScriptProperty("delayTime", delayTime);
			AddScriptProperty("stepTime", stepTime);
			AddScriptProperty("step", step, 1);
		}

		protected override void BeginRender(HtmlTextWriter writer)
		{
			base.BeginRender(writer);
			writer.WriteBeginDiv();
		}

		protected override void EndRender(HtmlTextWriter writer)
		{
			// Without an explicit Align, a block inside an HBlock floats left. This goes through
			// the Align setter, so it also sets the flag and the ForceClear of any CustomBlock
			// parent.
			if (!alignSetted && parent is HBlock) {
				Align = FloatPosition.Left;
			}
			Style.Overflow = "hidden";
			base.EndRender(writer);
			InvokeBody(writer);
			writer.WriteEndTag();
		}

		public int Width
		{
			get { return Style.Width; }
			set { Style.Width = value; }
		}

		public int Height
		{
			get { return Style.Height; }
			set { Style.Height = value; }
		}

		RollDirection direction;
		public RollDirection Direction
		{
			get { return direction; }
			set { direction = value; }
		}

		int delayTime = 1000;
		public int DelayTime
		{
			get { return delayTime; }
			set { delayTime = value; }
		}

		int stepTime = 100;
		public int StepTime
		{
			get { return stepTime; }
			set { stepTime = value; }
		}

		int step = 1;
		public int Step
		{
			get { return step; }
			set { step = value; }
		}

		public FloatPosition Align
		{
			get { return Style.Float; }
			set
			{
				Style.Float = value;
				alignSetted = true;
				if (parent is CustomBlock) {
					((CustomBlock)parent).ForceClear = true;
				}
			}
		}
		/// <summary>
		/// True once Align has been assigned, either explicitly or by EndRender.
		/// </summary>
		bool alignSetted;
	}
}
