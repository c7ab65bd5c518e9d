/*
 * Panel settings store: its files go under data/UIConfig/panel/, one folder per user scope.
 */
namespace Galbenia.Web.Script.UI
{
    public class PanelConfigJsonFileStore : UIConfigJsonFileStore
    {
        public PanelConfigJsonFileStore() : base("panel") { }
    }
}
