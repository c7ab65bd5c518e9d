/*
 * Menu settings store: its files go under data/UIConfig/menu/, one folder per user scope.
 */
namespace Galbenia.Web.Script.UI
{
    public class MenuConfigJsonFileStore : UIConfigJsonFileStore
    {
        public MenuConfigJsonFileStore() : base("menu") { }
    }
}
