/*
 * Stores serialized DataTables in Memcached under the key sessionID_itemID, split into chunks. The
 * chunk count is stored beside the chunks and also cached in the session's table record. Each
 * written item ID is added to a per-session SessionCacheList, which Clear walks to delete every
 * item before dropping the list. A false return from Write lets DataTableCache fall back to the
 * file store.
 */
using System;
using System.IO;
using System.Data;
using System.Diagnostics;
using Enyim.Caching;
using Enyim.Caching.Memcached;
using Galbenia.Serialization.Binary;
using Galbenia.Logging;

namespace Galbenia.Web.Script.Internal
{
	/// <summary>
	/// 用 Memcached 做的缓存
	/// </summary>
	internal sealed class MemcachedStore : CacheStoreBase
	{
		public MemcachedStore(bool isDebugging)
			: base (isDebugging)
		{
		}

		private static string GetCacheKey(string sessionID, string itemID)
		{
			// Adding a char to a string concatenates, so session "s1" and item "t1" give key
			// "s1_t1".
			return sessionID + '_' + itemID;
		}

		#region 写和读

		public bool Write(string sessionID, string itemID, DataTable table, Stopwatch watch)
		{
			string key = GetCacheKey(sessionID, itemID);

			int size, chunkCount;
			bool ok = DoWrite(key, table, out size, out chunkCount);

			MemcachedClient memcachedClient = CreateMemcachedClient(key);
			// On success the chunk count is stored so readers know how many chunks to fetch; on
			// failure DoWrite has reported zero chunks.
			if (ok)
			{
				memcachedClient.WriteChunkCount(chunkCount);
			}
			else
			{
				memcachedClient.Delete(chunkCount);
			}

			// The item is listed for the session whether or not the write succeeded.
			new SessionCacheList(sessionID, isDebugging).Add(itemID);

			DebugInfo("写表到缓存：记录数 {0}，费时 {1}，大小 {2:n0}，Key={3}", table.Rows.Count, watch.Elapsed, size, key);
			return ok;
		}

		private bool DoWrite(string key, DataTable table, out int size, out int chunkCount)
		{
			using (MemcachedStream ms = new MemcachedStream(key))
			{
				try
				{
					size = DataTableSerializer.Serialize(table, ms);
					ms.Flush();

					chunkCount = ms.ChunkCount;
					return true;
				}
				catch (MemcachedIOException)
				{
					size = 0;
					chunkCount = 0;
					return false;
				}
			}
		}

		private MemcachedClient CreateMemcachedClient(string key)
		{
			return new MemcachedClient(key, isDebugging);
		}

		public DataTable Read(string sessionID, string itemID, Stopwatch watch)
		{
			string key = GetCacheKey(sessionID, itemID);
			MemcachedClient memcachedClient = CreateMemcachedClient(key);
			int size;
			int chunkCount = GetChunkCount(itemID, memcachedClient);
			byte[] buf = memcachedClient.Read(chunkCount, out size);
			long t1 = watch.ElapsedMilliseconds;
			if (buf == null)
			{
				DebugWarn("缓存不存在：{0}", key);
				return null;
			}

			DataTable table;
			// The buffer is read only up to the size the client reported.
			MemoryStream ms = new MemoryStream(buf, 0, size);
			using (ms)
			{
				table = DataTableSerializer.Deserialize(ms, out size);
			}
			DebugInfo("从缓存读表：记录数 {0}，费时 {1}，大小 {2:n0}，Key={3}，读Memcached费时 {4} 毫秒", table.Rows.Count, watch.Elapsed, size, key, t1);
			return table;
		}

		private static int GetChunkCount(string itemID, MemcachedClient memcachedClient)
		{
			_DataTableInfo info = DataTableCache.GetTableInfo(itemID);
			// A zero count means not yet known, so it is fetched from Memcached once and
			// remembered in the session record. GetTableInfo creates that record and throws when
			// there is no session.
			if (info.ChunkCount == 0)
			{
				info.ChunkCount = memcachedClient.ReadChunkCount();
			}
			return info.ChunkCount;
		}

		#endregion
		#region 删除、清除和检查

		public void Remove(string sessionID, string itemID)
		{
			Remove(sessionID, itemID, true);
		}

		private void RemoveInternal(string sessionID, string itemID)
		{
			Remove(sessionID, itemID, false);
		}

		private void Remove(string sessionID, string itemID, bool removeFromList)
		{
			string key = GetCacheKey(sessionID, itemID);
			try
			{
				MemcachedClient memcachedClient = CreateMemcachedClient(key);
				int chunkCount = GetChunkCount(itemID, memcachedClient);
				// With no known chunks, nothing is deleted and only a warning is logged.
				if (chunkCount > 0)
				{
					bool ok = memcachedClient.Delete(chunkCount);
					if (ok)
					{
						DebugInfo("删除了缓存：{0} (ChunkCount={1})", key, chunkCount);
					}
				}
				else
				{
					DebugWarn("未删除缓存：{0} (ChunkCount=0)", key);
				}

				// Clear passes false through RemoveInternal because it drops the whole list
				// afterwards.
				if (removeFromList)
				{
					new SessionCacheList(sessionID, isDebugging).Remove(itemID);
				}
			}
			catch (Exception e)
			{
				Log.Fatal(string.Format("删除缓存“{0}”失败", key), e);
			}
		}

		public void Clear(string sessionID)
		{
			new SessionCacheList(sessionID, isDebugging).Clear(new RemoveSessionCacheHandler(RemoveInternal));
			DebugInfo("清除了会话缓存：{0}", sessionID);
		}

		public bool Exists(string sessionID, string itemID)
		{
			_DataTableInfo info = DataTableCache.GetTableInfo(itemID);
			if (info.ChunkCount == 0)
			{
				string key = GetCacheKey(sessionID, itemID);
				MemcachedClient memcachedClient = CreateMemcachedClient(key);
				info.ChunkCount = memcachedClient.ReadChunkCount();
			}
			return info.ChunkCount > 0;
		}

		public void ClearAll()
		{
		}

		#endregion
	}
}
