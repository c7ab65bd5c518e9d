/*
 * Holds the column summaries of a paged source and hands them to the client as one object keyed by
 * column.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Galbenia.Web.Script
{
    public partial class SummaryItemCollection : List<SummaryItem>
    {
        public SummaryItem Add(string dataField, SummaryKind summaryKind)
        {
            SummaryItem item = new SummaryItem(dataField, summaryKind);
            Add(item);
            return item;
        }

        /// <summary>What the client gets: column to value.</summary>
        public object Data
        {
            get
            {
                HashObject data = new HashObject();
                foreach (SummaryItem item in this)
                {
                    // Two items for one column leave only the later value, and an uncomputed value
                    // goes as null.
                    data[item.DataField] = item.Value;
                }
                return data;
            }
        }
    }
}
