/*
 * Groups child scripts into a block that runs them in order against one shared context and writer.
 */
using System.Collections.Generic;

namespace Galbenia.Web.Script.Internal
{
    internal class ScriptBlock : IScript
    {
        private List<IScript> list = new List<IScript>();

        public ScriptBlock()
        {
        }

        public override string ToString()
        {
            return base.ToString() + "[scripts=" + list + "]";
        }

        public void AddScript(IScript script)
        {
            list.Add(script);
        }

        /// <summary>
        /// A single child is compiled and returned in place of the block; otherwise every child is
        /// compiled in place and the block itself is returned, also when empty, in which case Run
        /// writes nothing.
        /// </summary>
        public IScript Compile()
        {
            int size = list.Count;
            if (size == 1)
            {
                // 若只有一个子脚本，则直接返回该子脚本以便优化。
                IScript script = list[0];
                return script.Compile();
            }

            for (int i = 0; i < size; i++)
            {
                IScript script = list[i];
                list[i] = script.Compile();
            }
            return this;
        }

        public void Run(ScriptContext context, HtmlTextWriter writer)
        {
            foreach (IScript script in list)
            {
                script.Run(context, writer);
            }
        }

    }

    internal class CompositeTextScriptBlock : ScriptBlock
    {
        public CompositeTextScriptBlock()
        {
        }
    }
}
