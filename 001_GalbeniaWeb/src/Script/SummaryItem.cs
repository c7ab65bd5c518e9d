using System;
using System.Collections.Generic;
using System.Data;

namespace Galbenia.Web.Script
{
    /// <summary>A summary of one column: the kind asked for and, once computed, its value.</summary>
    [Serializable]
    public partial class SummaryItem
    {
        public SummaryItem(string dataField, SummaryKind summaryKind)
        {
            DataField = dataField;
            SummaryKind = summaryKind;
        }

        public string DataField { get; set; }
        public SummaryKind SummaryKind { get; set; }
        public object Value { get; set; }
    }
}
