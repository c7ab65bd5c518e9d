/*
 * Gives script code a session interface with two implementations. One forwards reads, writes and
 * Abandon to an ASP.NET session, and the other keeps values in a Hashtable.
 */
using System;
using System.Web.SessionState;
using System.Collections;

namespace Galbenia.Web.Script
{
    [Serializable]
    public class SessionGateway : ISessionGateway
    {
        /// <summary>
        /// Because the field is NonSerialized, a deserialized wrapper holds no session, and every
        /// member call then fails.
        /// </summary>
        [NonSerialized]
        private HttpSessionState session;

        public SessionGateway(HttpSessionState session)
        {
            this.session = session;
        }

        public object this[string name]
        {
            get { return session[name]; }
            set { session[name] = value; }
        }

        public void Abandon()
        {
            session.Abandon();
        }
    }

    public class MockSessionGateway : ISessionGateway
    {
        public object this[string name]
        {
            // Hashtable returns null for a missing name rather than throwing.
            get { return hashtable[name]; }
            set { hashtable[name] = value; }
        }

        public void Abandon()
        {
            // Abandon here only empties the stored values.
            hashtable.Clear();
        }

        private Hashtable hashtable = new Hashtable();
    }
}
