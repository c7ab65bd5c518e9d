/*
 * Runs its body as the fallback branch of the enclosing Switch tag when no earlier case matched or
 * when the previous matching case falls through. It also marks the Switch so that any later Case
 * or second Default is rejected.
 */
namespace Galbenia.Web.Script.Core
{
	public class DefaultTag: Tag
	{
		bool fallThru;
	
		public override void DoTag (HtmlTextWriter writer)
		{

			SwitchTag switchTag = (SwitchTag)FindAncestorWithType (typeof(SwitchTag));
			
			if(switchTag == null)
			{
				throw new ScriptTagException("This tag must be enclosed inside a <Switch> tag");
			}
			
			if(switchTag.HasDefaultEncountered)
			{
				throw new ScriptTagException("Only one <Default> tag is allowed per <Switch>.");
			}
			
			switchTag.HasDefaultEncountered = true;
		

			if(switchTag.IsFallingThru || !switchTag.HasSomeCaseMatched)
			{
				switchTag.CaseMatched();
				switchTag.IsFallingThru = fallThru;
				InvokeBody(writer);
			}
		}
		
		public bool FallThru
		{
			get { return fallThru; }
			set { fallThru = value; }
		}
	}
}
