/*
 * Loads and saves each grid's settings as JSON files under data/UIConfig/grid/. The files sit in a
 * folder named after the user id held in the session variable given to the constructor.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Grid settings as JSON files, scoped to the user in the given session variable.
    /// </summary>
    public class GridConfigJsonFileStore : UIConfigJsonFileStoreBase, IGridConfigStoreProvider
    {
        private readonly string userIdSessionVarName;

        public GridConfigJsonFileStore(string userIdSessionVarName)
        {
            this.userIdSessionVarName = userIdSessionVarName;
        }

        private string GetFilename(string gridId)
        {
            string configKey;
            // No menu folder is used. With no session or no user id, the scope is null and the
            // file goes under _all.
            return GetConfigFilename("grid", null, GetUserScope(userIdSessionVarName), gridId, out configKey);
        }

        public GridConfigData LoadData(string gridId)
        {
            return ReadFile<GridConfigData>(GetFilename(gridId));
        }

        public void SaveData(string gridId, GridConfigData data)
        {
            WriteFile(GetFilename(gridId), data);
        }
    }
}
