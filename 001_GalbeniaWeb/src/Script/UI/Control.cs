namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// A script control that actions (<see cref="Galbenia.Web.Script.Actions.ControlAction"/>) can bind to.
    /// </summary>
    public abstract class Control : ScriptControl
    {
    }
}
