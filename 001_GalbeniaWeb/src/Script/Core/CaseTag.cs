/*
 * Runs its body as one branch of the enclosing Switch tag. Its Value is evaluated and compared
 * with the value the Switch computed. On a match, the Switch records that some case matched and
 * takes this tag's fall-through setting.
 */
using System;
namespace Galbenia.Web.Script.Core
{
	public class CaseTag: Tag
	{
		IExpression value;
		bool fallThru;

		public override void DoTag (HtmlTextWriter writer)
		{
			if(value == null)
			{
				throw new MissingAttributeException("Value");
			}
			
			SwitchTag switchTag = (SwitchTag)FindAncestorWithType (typeof(SwitchTag));

			if(switchTag == null)
			{
				throw new ScriptTagException("This tag must be enclosed inside a <Switch> tag");
			}
			
			if(switchTag.HasDefaultEncountered)
			{
				throw new ScriptTagException("<Default> should be the last tag within a <Switch>");
			}

			object comparable = value.Evaluate(context);

			// If the previous matching case falls through, this body runs without any comparison;
			// a null Switch value matches only a null case value.
			if(switchTag.IsFallingThru || (switchTag.Value == null && comparable == null) || 
				(switchTag.Value != null && switchTag.Value.Equals(comparable)))
			{
				switchTag.CaseMatched();
				switchTag.IsFallingThru = fallThru;
				InvokeBody(writer);
			}
		}		
		
		public IExpression Value
		{
			get { return value; }
			set { this.value = value; }
		}
	
		public bool FallThru
		{
			get { return fallThru; }
			set { fallThru = value; }
		}
	}
}
