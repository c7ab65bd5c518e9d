namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Stores a form's or panel's user settings.
    /// </summary>
    public interface IUIConfigStoreProvider
    {
        IHashObject LoadData(string id);

        void SaveData(string id, HashObject data);
    }
}
