using System;
using System.Collections.Generic;
using System.Data;

namespace Galbenia.Web.Script
{
    /// <summary>A grid's paged data: the client asks for pages by first row and count.</summary>
    public partial interface IPagerDataSource
    {
        object GetItemList(int first, int count);
        int GetItemCount();
        void InvalidateCache();
        string SessionID { get; set; }
        string PagerId { get; set; }
        string PageUrl { get; set; }
        bool IsReporting { get; set; }
        bool RealRowItemCount { get; set; }
    }
}
