using System;
using System.Collections.Generic;
using System.Data;

namespace Galbenia.Web.Script
{
    /// <summary>A sort column of a grid, as the client sends it.</summary>
    [Serializable]
    public partial class DataOrder
    {
        public string DataField;
        public bool Desc;

        public DataOrder()
        {
        }

        public DataOrder(string dataField, bool desc)
        {
            DataField = dataField;
            Desc = desc;
        }
    }
}
