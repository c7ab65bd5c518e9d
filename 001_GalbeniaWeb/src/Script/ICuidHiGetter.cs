using System;
using System.Collections.Generic;
using System.Data;

namespace Galbenia.Web.Script
{
    /// <summary>Gives the Hi part of the ids (1..65535) for a site, when Cuid.HiMode is Custom.</summary>
    public partial interface ICuidHiGetter
    {
        ulong GetHi(string siteId);
    }
}
