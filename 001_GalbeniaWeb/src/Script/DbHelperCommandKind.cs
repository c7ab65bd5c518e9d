/*
 * Command kinds named for DbHelper; Text is the single member.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Galbenia.Web.Script
{
    public enum DbHelperCommandKind
    {
        Text
    }
}
