using System.Reflection;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// A skin held in another assembly: its resources are under SkinPath there.
    /// </summary>
    public class SkinInfo
    {
        public SkinInfo(Assembly assembly, string skinPath)
        {
            Assembly = assembly;
            SkinPath = skinPath;
        }

        public Assembly Assembly { get; private set; }

        /// <summary>"skins/&lt;name&gt;/", relative to the assembly's resource root.</summary>
        public string SkinPath { get; private set; }
    }
}
