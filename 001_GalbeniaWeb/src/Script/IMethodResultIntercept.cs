/*
 * A callback that is handed the target, the reflected method, the arguments and the call's result.
 */
namespace Galbenia.Web.Script
{
    public partial interface IMethodResultIntercept
    {
        void MethodResultIntercept(object target, System.Reflection.MethodInfo method, object[] parameters, object result);
    }
}
