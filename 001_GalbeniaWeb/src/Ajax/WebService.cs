/*
 * Base class for Ajax services, marked to enable session state, adding no members.
 */
using System.Web;
using Galbenia.Reflection;
using Galbenia.Web.Common;

using Galbenia.Web.SessionState;

namespace Galbenia.Web.Ajax
{
    [WebService(EnableSession = true)]
    public class WebService : WebServiceBase
    {
    }
}
