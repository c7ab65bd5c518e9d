/*
 * A TextColumn that writes DateTime values as yyyy-MM-dd; other values go to the base text.
 */
using System;

namespace Galbenia.Web.Script.Content
{
    public class DateColumn : TextColumn
    {
        protected override string GetText(object value)
        {
            return value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd") : base.GetText(value);
        }
    }
}
