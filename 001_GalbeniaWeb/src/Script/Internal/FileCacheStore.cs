/*
 * Stores each serialized DataTable as a .dat file named by item ID, inside one folder per session
 * under the cache root, which defaults to data\cache below the application base directory. Write
 * creates the folder on demand. Read returns null for a missing file and reapplies the saved view
 * settings. ClearAll sweeps every session folder for stale files, and deletion failures are logged
 * rather than thrown.
 */
using System;
using System.IO;
using System.Data;
using System.Diagnostics;
using Galbenia.Logging;
using Enyim.Caching;
using Enyim.Caching.Memcached;
using Galbenia.Serialization.Binary;

namespace Galbenia.Web.Script.Internal
{
	#region FileCacheStore
	internal sealed class FileCacheStore : CacheStoreBase
	{
		private string cacheFilePath;

		public FileCacheStore(string cacheFilePath, bool isDebugging)
			: base (isDebugging)
		{
			if (string.IsNullOrEmpty(cacheFilePath))
			{
				cacheFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data\\cache");
			}
			this.cacheFilePath = cacheFilePath;
		}

		#region 读写和删除方法

		public void Write(string sessionID, string itemID, DataTable table, Stopwatch watch)
		{
			string path;
			// Example: session "abc" and item "t1" give cacheFilePath\abc\t1.dat, and path is set
			// to cacheFilePath\abc.
			string fileName = GetCacheFileName(sessionID, itemID, out path);
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}

			long size = DataTableSerializer.Serialize(table, fileName);
			DebugInfo("写表到缓存：记录数 {0}，费时 {1}，大小 {2:n0}，文件 {3}", table.Rows.Count, watch.Elapsed, size, fileName);
		}

		public DataTable Read(string sessionID, string itemID, Stopwatch watch)
		{
			string fileName = GetCacheFileName(sessionID, itemID);
			if (File.Exists(fileName))
			{
				DataTable table;
				int size;
				try
				{
					table = DataTableSerializer.Deserialize(fileName, out size);
				}
				catch (Exception e)
				{
					// Any failure while deserializing surfaces as a ScriptException carrying the
					// file name and the inner exception.
					throw new ScriptException(string.Format("读取缓存文件“{0}”失败，{1}", fileName, e.Message), e);
				}
				// Restores the sort and row filter recorded in the session for this item.
				DataTableCache.DealCacheTable(table, itemID);
				DebugInfo("从缓存读表：记录数 {0}，费时 {1}，大小 {2:n0}，文件 {3}", table.Rows.Count, watch.Elapsed, size, fileName);
				return table;
			}
			else
			{
				DebugWarn("缓存文件不存在：{0}", fileName);
				return null;
			}
		}

		public void Remove(string sessionID, string itemID)
		{
			string fileName = GetCacheFileName(sessionID, itemID);
			if (File.Exists(fileName))
			{
				try
				{
					File.Delete(fileName);
					DebugInfo("删除了缓存文件：{0}", fileName);
				}
				catch (Exception e)
				{
					Log.Fatal(string.Format("删除缓存文件“{0}”失败", fileName), e);
				}
			}
		}

		public void Clear(string sessionID)
		{
			string path = GetSessionCacheFilePath(sessionID);
			DeleteDir(path);
		}

		public bool Exists(string sessionID, string itemID)
		{
			string fileName = GetCacheFileName(sessionID, itemID);
			return File.Exists(fileName);
		}

		#endregion

		#region ClearAll 和 CheckClear 方法

		public void ClearAll()
		{
			if (!Directory.Exists(cacheFilePath))
			{
				return;
			}

			// Only top-level folders, one per session, are checked.
			string[] dirs = Directory.GetDirectories(cacheFilePath, "*", SearchOption.TopDirectoryOnly);
			foreach (string dir in dirs)
			{
				CheckClear(dir);
			}
		}

		/// <summary>
		/// 清除指定会话目录下的文件
		/// </summary>
		/// <param name="sessionDir">要清除的会话目录，此目录形如：X:\...\data\cache\abcde4sdbli1234sdfb</param>
		private void CheckClear(string sessionDir)
		{
			if (!Directory.Exists(sessionDir))
			{
				return;
			}
			string[] files = Directory.GetFiles(sessionDir, "*.dat", SearchOption.TopDirectoryOnly);
			int deletedFile = 0;
			foreach (string file in files)
			{
				// Age is measured from the last write time, so a file written 30 hours ago is
				// deleted and one written 5 hours ago is kept.
				TimeSpan diff = DateTime.Now - File.GetLastWriteTime(file);
				if (diff.TotalHours >= 24d)	// 只保留最近24小时生成的
				{
					try
					{
						File.Delete(file);
						deletedFile++;
					}
					catch (Exception e)
					{
						Log.Fatal(string.Format("删除缓存文件“{0}”失败", file), e);
					}
				}
			}
			// The folder is removed only when every .dat file in it was deleted. Three files with
			// two stale keep it; a folder with no .dat files matches 0 to 0 and is removed with
			// all its contents.
			if (files.Length == deletedFile)
			{
				DeleteDir(sessionDir);
			}
		}

		private void DeleteDir(string path)
		{
			if (Directory.Exists(path))
			{
				try
				{
					Directory.Delete(path, true);
					DebugInfo("删除了缓存目录：{0}", path);
				}
				catch (Exception e)
				{
					Log.Fatal(string.Format("删除缓存目录“{0}”失败", path), e);
				}
			}
		}
		#endregion

		#region 辅助方法

		private string GetCacheFileName(string sessionID, string itemID)
		{
			string path;
			return GetCacheFileName(sessionID, itemID, out path);
		}

		private string GetCacheFileName(string sessionID, string itemID, out string path)
		{
			path = GetSessionCacheFilePath(sessionID);
			return Path.Combine(path, itemID + ".dat");
		}

		private string GetSessionCacheFilePath(string sessionID)
		{
			return Path.Combine(cacheFilePath, sessionID);
		}
		#endregion
	}
	#endregion
}
