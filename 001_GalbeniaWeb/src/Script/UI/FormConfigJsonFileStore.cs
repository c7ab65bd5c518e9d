/*
 * Form settings store: its files go under data/UIConfig/form/, one folder per user scope.
 */
namespace Galbenia.Web.Script.UI
{
    public class FormConfigJsonFileStore : UIConfigJsonFileStore
    {
        public FormConfigJsonFileStore() : base("form") { }
    }
}
