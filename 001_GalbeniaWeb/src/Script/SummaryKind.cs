/*
 * Summary kinds a SummaryItem can ask for, from None to Min.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Galbenia.Web.Script
{
    public enum SummaryKind
    {
        None,
        Count,
        Sum,
        Average,
        Max,
        Min
    }
}
