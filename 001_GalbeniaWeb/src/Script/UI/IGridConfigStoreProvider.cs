namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Stores each grid's user settings.
    /// </summary>
    public interface IGridConfigStoreProvider
    {
        GridConfigData LoadData(string gridId);

        void SaveData(string gridId, GridConfigData data);
    }
}
