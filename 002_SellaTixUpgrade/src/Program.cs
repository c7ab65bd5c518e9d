using System;
using System.Linq;
using System.Windows.Forms;

namespace SellaTix.Upgrade
{
    static class Program
    {
        /// <summary>
        /// Arguments as CallaRa.SelfUpgrade passes them: checkNow runs the check at once,
        /// self_update_fail reports a failed self update, Visible shows the window.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            bool checkNow = args.Contains("checkNow", StringComparer.CurrentCultureIgnoreCase);
            bool visible = args.Contains("Visible", StringComparer.CurrentCultureIgnoreCase);
            Application.EnableVisualStyles();
            FormMain form = new FormMain(visible, args.Contains("self_update_fail", StringComparer.CurrentCultureIgnoreCase));
            if (visible)
            {
                if (checkNow) form.Shown += (s, e) => form.CheckCommand.Execute(null);
                Application.Run(form);
            }
            else if (checkNow)
            {
                form.CheckCommand.Execute(null);
            }
        }
    }
}
