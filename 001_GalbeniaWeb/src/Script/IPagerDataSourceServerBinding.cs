/*
 * Has two bool setters, one for server binding and one for show-all.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Galbenia.Web.Script
{
    public partial interface IPagerDataSourceServerBinding
    {
        void SetServerBinding(bool value);
        void SetShowAll(bool value);
    }
}
