/*
 * Pairs a method parameter's reflection data with its position in the parameter list.
 */
using System.Reflection;

namespace Galbenia.Web.Ajax
{
    internal class WebServiceParameterData
    {
        internal WebServiceParameterData(ParameterInfo parameterInfo, int index)
        {
            ParameterInfo = parameterInfo;
            Index = index;
        }

        internal ParameterInfo ParameterInfo { get; private set; }

        internal int Index { get; private set; }
    }
}
