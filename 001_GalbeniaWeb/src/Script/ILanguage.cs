/*
 * Has one method that gives a script URL string for an ASP.NET session.
 */
namespace Galbenia.Web.Script
{
    public partial interface ILanguage
    {
        string GetScriptUrl(System.Web.SessionState.HttpSessionState session);
    }
}
