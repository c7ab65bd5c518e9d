/*
 * Looks up a HelpInfo by an internal id string through one method.
 */
namespace Galbenia.Web.Script
{
    public partial interface IHelpManager
    {
        HelpInfo GetHelpInfo(string internalId);
    }
}
