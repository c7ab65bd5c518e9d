namespace Galbenia.Web.Script.Internal
{
    /// <summary>
    /// A compiled piece of a script: Compile may return a simpler script to use instead, Run
    /// writes its output.
    /// </summary>
    internal partial interface IScript
    {
        IScript Compile();

        void Run(ScriptContext context, HtmlTextWriter writer);
    }
}
