/*
 * Record pairing a tag script with its script path; the parent path and run-parameter name stay
 * writable for later assignment.
 */
namespace Galbenia.Web.Script.Internal
{
    internal class TagInfo
    {
        public readonly TagScript TagScript;
        public readonly string ScriptPath;
        public string ParentScriptPath;
        public string ParentRunParamsName;

        public TagInfo(TagScript tagScript, string scriptPath)
        {
            this.TagScript = tagScript;
            this.ScriptPath = scriptPath;
        }
    }
}
