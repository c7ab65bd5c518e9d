/*
 * Receives a CellMergeItemCollection through AddCellMergeItems and returns nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Galbenia.Web.Script
{
    public partial interface IPagerDataCellMerge
    {
        void AddCellMergeItems(CellMergeItemCollection items);
    }
}
