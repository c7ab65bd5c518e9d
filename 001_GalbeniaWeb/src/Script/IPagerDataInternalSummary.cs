/*
 * Receives a SummaryItemCollection through AddSummaryItems and returns nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Galbenia.Web.Script
{
    public partial interface IPagerDataInternalSummary
    {
        void AddSummaryItems(SummaryItemCollection items);
    }
}
