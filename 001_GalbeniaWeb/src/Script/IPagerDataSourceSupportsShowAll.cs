using System;
using System.Collections.Generic;
using System.Data;

namespace Galbenia.Web.Script
{
    /// <summary>A source that takes GetItemList(0, -1) for all rows.</summary>
    public partial interface IPagerDataSourceSupportsShowAll
    {
    }
}
