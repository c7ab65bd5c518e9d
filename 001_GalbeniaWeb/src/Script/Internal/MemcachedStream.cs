/*
 * Buffers written bytes in one in-memory chunk and stores each chunk in memcached as it fills,
 * under a key made from the stream's key and the chunk's index, then starts the next one. Flush
 * stores whatever is left over. ChunkCount then gives how many chunks were stored, and Length
 * gives how many bytes were written.
 */
using System;
using System.IO;
using Enyim.Caching.Memcached;

namespace Galbenia.Web.Script.Internal
{
    /// <summary>
    /// Write-only stream that stores what is written in memcached, in chunks of 512 KB (under
    /// memcached's 1 MB item limit); a chunk memcached refuses throws MemcachedIOException.
    /// </summary>
    internal sealed class MemcachedStream : Stream
    {
        private const int ChunkSize = 512 * 1024;
        private readonly string key;
        private readonly MemoryStream chunk = new MemoryStream();
        /// <summary>
        /// The index of the next chunk to store; after the last Flush it is the number of chunks
        /// stored.
        /// </summary>
        private int chunkCount;
        private long length;

        public MemcachedStream(string key)
        {
            this.key = key;
        }

        public int ChunkCount { get { return chunkCount; } }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { return length; } }

        public override long Position
        {
            get { return length; }
            set { throw new NotSupportedException(); }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                // Fills only up to the chunk's end: with 524,000 bytes buffered, a 1,000-byte
                // write puts 288 bytes here and stores the full 524,288-byte chunk, and the loop
                // then puts the other 712 bytes in a fresh chunk.
                int part = Math.Min(count, ChunkSize - (int)chunk.Length);
                chunk.Write(buffer, offset, part);
                offset += part;
                count -= part;
                length += part;
                if (chunk.Length == ChunkSize)
                {
                    StoreChunk();
                }
            }
        }

        /// <summary>Stores the last, partial chunk.</summary>
        public override void Flush()
        {
            // An empty buffer stores nothing, so an empty stream, or one whose length is a
            // multiple of ChunkSize, adds no chunk here.
            if (chunk.Length > 0)
            {
                StoreChunk();
            }
        }

        private void StoreChunk()
        {
            // When Store reports failure, the throw leaves chunkCount and the buffer as they were.
            if (!MemcachedClient.CreateMemcached().Store(StoreMode.Set, MemcachedClient.ChunkKey(key, chunkCount), chunk.ToArray()))
            {
                throw new MemcachedIOException("memcached 没有存入 " + MemcachedClient.ChunkKey(key, chunkCount));
            }
            chunkCount++;
            // SetLength(0) also moves the memory stream's position back to 0, so the next write
            // starts at the beginning of the new chunk.
            chunk.SetLength(0);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }
    }
}
