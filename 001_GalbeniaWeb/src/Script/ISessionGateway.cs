/*
 * A session store that is read and written by string name and can be abandoned.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Galbenia.Web.Script
{
    public partial interface ISessionGateway
    {
        object this[string name] { get; set; }
        void Abandon();
    }
}
