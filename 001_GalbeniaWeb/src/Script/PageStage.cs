/*
 * Stage of a script run; a new ScriptContext starts at RunPage.
 */
namespace Galbenia.Web.Script
{
    public enum PageStage
    {
        RunPage, RunPagePart
    }
}
