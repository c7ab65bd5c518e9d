using System;
using System.Collections.Generic;
using System.Data;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// A grid filter: a condition on one column (Like, Equals, Range from Value to Value2, or an
    /// Expression in Value), or, with Items, all of them together.
    /// </summary>
    [Serializable]
    public partial class DataFilter
    {
        public string DataField;
        public DataFilterType FilterType;
        public string Value;
        public string Value2;
        public DataFilter[] Items;
    }
}
