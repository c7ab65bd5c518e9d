using System;
using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    [Serializable]
    public partial class HashObjectList : List<IHashObject>, IHashObjectList
    {
    }
}
