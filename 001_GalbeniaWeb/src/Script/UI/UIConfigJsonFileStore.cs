namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// The JSON file store of one kind of settings, scoped to the current user.
    /// </summary>
    public class UIConfigJsonFileStore : UIConfigJsonFileStoreBase, IUIConfigStoreProvider
    {
        private readonly string kind;

        public UIConfigJsonFileStore(string kind)
        {
            this.kind = kind;
        }

        public string GetConfigFilename(string id)
        {
            string configKey;
            return GetConfigFilename(kind, null, GetUserScope(Settings.ProfileKeySessionVarName), id, out configKey);
        }

        /// <summary>Null when nothing is stored.</summary>
        public T LoadData<T>(string id) where T : class
        {
            return ReadFile<T>(GetConfigFilename(id));
        }

        public IHashObject LoadData(string id)
        {
            return LoadData<HashObject>(id);
        }

        public void SaveData(string id, HashObject data)
        {
            WriteFile(GetConfigFilename(id), data);
        }
    }
}
