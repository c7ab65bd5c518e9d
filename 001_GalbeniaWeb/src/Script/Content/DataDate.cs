using System;

namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// The DataField's date as yyyy-MM-dd.
    /// </summary>
    public class DataDate : Text
    {
        protected override object GetValue()
        {
            object value = base.GetValue();
            return value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd") : value;
        }
    }
}
