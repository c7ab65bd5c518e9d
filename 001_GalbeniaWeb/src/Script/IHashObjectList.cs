using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    public partial interface IHashObjectList : IList<IHashObject>
    {
    }
}
