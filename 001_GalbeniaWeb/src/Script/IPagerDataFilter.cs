/*
 * Receives a DataFilter through SetFilter, which is its only member.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Galbenia.Web.Script
{
    public partial interface IPagerDataFilter
    {
        void SetFilter(DataFilter filter);
    }
}
