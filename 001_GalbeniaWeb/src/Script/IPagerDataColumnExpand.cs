/*
 * Receives one ColumnExpandInfo at a time through ExpandColumn and returns nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Galbenia.Web.Script
{
    public partial interface IPagerDataColumnExpand
    {
        void ExpandColumn(ColumnExpandInfo info);
    }
}
