/*
 * A callback that is handed the target, the reflected method and its argument array.
 */
namespace Galbenia.Web.Script
{
    public partial interface IMethodIntercept
    {
        void MethodIntercept(object target, System.Reflection.MethodInfo method, object[] parameters);
    }
}
