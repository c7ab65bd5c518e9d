/*
 * Keeps the array of item IDs cached for one session in Memcached, under the bare session ID, so
 * MemcachedStore can later remove them all. Every change loads the array, edits a List copy and
 * stores it back. A list that becomes empty deletes the key instead of storing an empty array.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Enyim.Caching;
using Enyim.Caching.Memcached;

namespace Galbenia.Web.Script.Internal
{
	/// <summary>
	/// 会话的缓存列表，一个会话对应就一个这样的对象
	/// </summary>
	internal sealed class SessionCacheList
	{
		private string sessionID;
		private bool isDebugging;
		private Enyim.Caching.MemcachedClient memcached;

		public SessionCacheList(string sessionID, bool isDebugging)
		{
			// A null or empty ID is refused, since the ID is used as the Memcached key.
			if (string.IsNullOrEmpty (sessionID))
			{
				throw new ArgumentNullException("sessionID");
			}
			this.sessionID = sessionID;
			this.isDebugging = isDebugging;
			memcached = MemcachedClient.CreateMemcached();
		}

		public void Add(string itemID)
		{
			List<string> list = Load();
			// Adding an item already listed writes nothing.
			if (!list.Contains(itemID))
			{
				list.Add(itemID);
				Save(list);
			}
		}

		#region 读写和辅助方法

		private List<string> Load()
		{
			string[] array = memcached.Get<string[]>(sessionID);
			List<string> list = new List<string>();
			if (array != null)
			{
				list.AddRange(array);
			}
			return list;
		}

		private void Save(List<string> list)
		{
			if (list.Count > 0)
			{
				string[] array = list.ToArray();
				// Uses StoreMode.Set; a failed store is only logged when debugging.
				if (!memcached.Store(StoreMode.Set, sessionID, array))
				{
					DebugWarn("写会话缓存列表失败：{0}", sessionID);
				}
			}
			else
			{
				RemoveList();
			}
		}

		private void RemoveList()
		{
			if (!memcached.Remove(sessionID))
			{
				DebugWarn("移除缓存列表失败：{0}", sessionID);
			}
		}

		private void DebugWarn(string format, params object[] args)
		{
			// Warnings are logged only when debugging.
			if (!isDebugging)
			{
				return;
			}
			string msg = string.Format(format, args);
			Galbenia.Logging.Log.Warn(msg);
		}

		private static TimeSpan GetValidFor()
		{
			return new TimeSpan(24, 0, 0);
		}
		#endregion

		#region 移除和清除

		public void Remove(string itemID)
		{
			List<string> list = Load();
			if (list.Contains(itemID))
			{
				list.Remove(itemID);
				Save(list);
			}
		}

		public void Clear(RemoveSessionCacheHandler onRemoveSessionCache)
		{
			if (onRemoveSessionCache == null)
			{
				throw new ArgumentNullException("onRemoveSessionCache");
			}
			List<string> list = Load();
			if (list.Count > 0)
			{
				foreach (string itemID in list)
				{
					// Each listed item goes to the handler before the list key is removed; an
					// empty list leaves Memcached untouched.
					onRemoveSessionCache(sessionID, itemID);
				}
				RemoveList();
			}
		}
		#endregion
	}
}
