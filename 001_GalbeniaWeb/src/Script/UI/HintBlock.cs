/*
 * Hint block whose client script type is "HintBlock"; its For and Wait strings go to the client
 * script as "for" and "wait". It uses no layout support and hides itself at render time instead of
 * taking BlockEx's position style.
 */
using System.Security.Policy;


namespace Galbenia.Web.Script.UI
{
    [ChildType(TypeName = "Control")]
    public class HintBlock : BlockEx
    {
        private string _for;
        private string _wait;

        public HintBlock()
        {
            this.supportsLayout = false;
        }

        protected override string GetScriptTypeName()
        {
            return "HintBlock";
        }

        /// <summary>
        /// Does not call the base method, so BlockEx's absolute position at left -3000 is not set;
        /// the control is only made invisible.
        /// </summary>
        protected override void WriteStyle()
        {
            this.Visible = false;
        }

        public string For
        {
            get { return _for; }
            set { _for = value; }
        }

        public string Wait
        {
            get { return _wait; }
            set { _wait = value; }
        }

        protected override void InitScript()
        {
            base.InitScript();
            this.AddScriptProperty("for", this._for);
            this.AddScriptProperty("wait", this._wait);
        }
    }
}
