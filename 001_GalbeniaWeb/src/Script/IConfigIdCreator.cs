/*
 * Declares a single method that builds an id string from a controller name and a postfix.
 */
namespace Galbenia.Web.Script
{
    public partial interface IConfigIdCreator
    {
        string GetId(string gspxControllerName, string postfix);
    }
}
