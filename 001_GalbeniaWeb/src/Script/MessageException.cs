using System;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// An error whose message is meant for the user as it is, without script location.
    /// </summary>
    public partial class MessageException : Exception
    {
        public MessageException(string message) : base(message)
        {
        }
    }
}
