/*
 * Evaluates the On expression and then runs its body, where Case and Default tags read the stored
 * value and update the shared flags for matching, fall-through and whether a Default was seen.
 */
namespace Galbenia.Web.Script.Core
{
	public class SwitchTag : Tag
	{	
		IExpression on;
		object value;
		bool someCaseMatched;
		bool fallingThru;
		bool defaultEncountered;
		
		public override void DoTag (HtmlTextWriter writer)
		{
			//reset all members in case this tag is a variable
			defaultEncountered = false;
			someCaseMatched = false;
			fallingThru = false;
			
			if(on == null)
			{
				throw new MissingAttributeException("On");
			}
		
			// The value is stored before the body runs, so each child Case compares against this
			// one result instead of evaluating On again.
			value = on.Evaluate(context);
			InvokeBody(writer);
		}

		internal void CaseMatched()
		{
			someCaseMatched = true;
		}
	
		public IExpression On
		{
			get { return on; }
			set { on = value; }
		}
		
		internal object Value
		{
			get { return value; }
			set { this.value = value; }
		}
		
		internal bool HasSomeCaseMatched
		{
			get { return someCaseMatched; }
			set { someCaseMatched = value; }
		}
		
		internal bool IsFallingThru
		{
			get { return fallingThru; }
			set { fallingThru = value; }
		}
		
		internal bool HasDefaultEncountered
		{
			get { return defaultEncountered; }
			set { defaultEncountered = value; }
		}
	}
}
