/*
 * Selector settings store: its files go under data/UIConfig/selector/, one folder per user scope.
 */
namespace Galbenia.Web.Script.UI
{
    public class SelectorConfigJsonFileStore : UIConfigJsonFileStore
    {
        public SelectorConfigJsonFileStore() : base("selector") { }
    }
}
