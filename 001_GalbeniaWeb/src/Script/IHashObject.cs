using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// A name/value record, as the pages, grids and the serializer pass data around.
    /// </summary>
    public partial interface IHashObject : IDictionary<string, object>
    {
        T GetValue<T>(string key);

        T GetValue<T>(string key, T defaultValue);

        IHashObject Clone();
    }
}
