/*
 * Keeps one bounded pool of pre-built SQL Server helpers per key in a static dictionary shared by
 * the whole process. Pools are created lazily on first lookup, keyed either by secret or by
 * connection string, and both kinds of key share the same dictionary. SingleDBPool hands helpers
 * out with Pop and takes them back with Push. A semaphore makes Pop block while all helpers are
 * out, so every Pop must be paired with a Push.
 */
using EvdaTra.Common;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;

namespace EvdaTra.DB
{
    class DBConnectionPool
    {
        private static ConcurrentDictionary<string, SingleDBPool> m_dicDBConnectionPool = new ConcurrentDictionary<string, SingleDBPool>();
        private static object m_lockObject = new object();
        public static SingleDBPool LoadDBPool(string in_strSecret)
        {
            // Checked again under the lock, so only the first of two threads builds a pool for the
            // same key.
            if (!m_dicDBConnectionPool.ContainsKey(in_strSecret))
            {
                lock (m_lockObject)
                {
                    if (m_dicDBConnectionPool.ContainsKey(in_strSecret))
                        return m_dicDBConnectionPool[in_strSecret];
                    CommunicationLib.Entitys.DBInstanceEntity dbConfig =
                        ConfigFun.FindConfig(in_strSecret);
                    m_dicDBConnectionPool[in_strSecret] = new SingleDBPool(dbConfig);
                }
            }
            return m_dicDBConnectionPool[in_strSecret];
        }

        /// <summary>
        /// Uses the same double-checked creation as LoadDBPool, but the key is the connection
        /// string and the config comes from FindConfigByConnectionStr.
        /// </summary>
        public static SingleDBPool LoadDBPoolByConnectionStr(string connectionStr)
        {
            if (!m_dicDBConnectionPool.ContainsKey(connectionStr))
            {
                lock (m_lockObject)
                {
                    if (m_dicDBConnectionPool.ContainsKey(connectionStr))
                        return m_dicDBConnectionPool[connectionStr];
                    CommunicationLib.Entitys.DBInstanceEntity dbConfig =
                        ConfigFun.FindConfigByConnectionStr(connectionStr);
                    m_dicDBConnectionPool[connectionStr] = new SingleDBPool(dbConfig);
                }
            }
            return m_dicDBConnectionPool[connectionStr];
        }
    }

    class SingleDBPool
    {
        /// <summary>
        /// Because this lock is static, one lock guards the stacks of every SingleDBPool instance,
        /// not only this one.
        /// </summary>
        private static object m_lockObject = new object();
        private Semaphore m_iMaxAcceptConnection;
        private Stack<IDBHelper> m_freeIndexPool;
        private string m_strSecret;
        private int m_iMaxCon;
        public SingleDBPool(CommunicationLib.Entitys.DBInstanceEntity in_dbConfig)
        {
            // in_dbConfig is read directly, so the config lookup in the factory methods must find
            // an entry.
            m_strSecret = in_dbConfig.Secret;
            m_iMaxCon = in_dbConfig.MaxDBCon;
            // The pool starts fully available. With MaxDBCon 3, three Pops succeed at once and a
            // fourth waits for a Push. MaxDBCon must be at least 1, since Semaphore rejects a
            // maximum below one.
            m_iMaxAcceptConnection = new Semaphore(m_iMaxCon, m_iMaxCon);
            m_freeIndexPool = new Stack<IDBHelper>();
            for (int i = 0; i < m_iMaxCon; i++)
            {
                m_freeIndexPool.Push(new MSDBHelper(in_dbConfig));
            }
        }

        public IDBHelper Pop()
        {
            // The wait happens outside the lock, so a blocked caller does not stop others from
            // pushing helpers back.
            m_iMaxAcceptConnection.WaitOne();
            lock (m_lockObject)
            {
                return m_freeIndexPool.Pop();
            }
        }

        public void Push(IDBHelper in_dbHelper)
        {
            lock (m_lockObject)
            {
                m_freeIndexPool.Push(in_dbHelper);
                // Releasing more times than helpers were popped goes past the semaphore's maximum
                // and throws SemaphoreFullException.
                m_iMaxAcceptConnection.Release();
            }
        }
    }
}
