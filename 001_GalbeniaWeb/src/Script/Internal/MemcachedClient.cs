using System;
using System.Globalization;
using System.IO;
using Enyim.Caching.Memcached;

namespace Galbenia.Web.Script.Internal
{
    /// <summary>
    /// One cached table in memcached: its bytes in chunks under key_0, key_1, ... and the chunk
    /// count under key_n.
    /// </summary>
    internal sealed class MemcachedClient
    {
        private static readonly Enyim.Caching.MemcachedClient shared = new Enyim.Caching.MemcachedClient();
        private readonly string key;

        public MemcachedClient(string key, bool isDebugging)
        {
            this.key = key;
        }

        public static Enyim.Caching.MemcachedClient CreateMemcached()
        {
            return shared;
        }

        internal static string ChunkKey(string key, int index)
        {
            return key + "_" + index.ToString(CultureInfo.InvariantCulture);
        }

        public void WriteChunkCount(int chunkCount)
        {
            shared.Store(StoreMode.Set, key + "_n", chunkCount.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>0 when the table is not cached.</summary>
        public int ReadChunkCount()
        {
            int count;
            return int.TryParse(shared.Get<string>(key + "_n"), NumberStyles.Integer, CultureInfo.InvariantCulture, out count) ? count : 0;
        }

        /// <summary>The table's bytes, or null when a chunk is missing.</summary>
        public byte[] Read(int chunkCount, out int size)
        {
            size = 0;
            if (chunkCount <= 0)
            {
                return null;
            }
            MemoryStream buffer = new MemoryStream();
            for (int i = 0; i < chunkCount; i++)
            {
                byte[] chunk = shared.Get<byte[]>(ChunkKey(key, i));
                if (chunk == null)
                {
                    return null;
                }
                buffer.Write(chunk, 0, chunk.Length);
            }
            size = (int)buffer.Length;
            return buffer.GetBuffer();
        }

        /// <summary>Removes the chunks and the count; true when the count was removed.</summary>
        public bool Delete(int chunkCount)
        {
            for (int i = 0; i < chunkCount; i++)
            {
                shared.Remove(ChunkKey(key, i));
            }
            return shared.Remove(key + "_n");
        }
    }
}
