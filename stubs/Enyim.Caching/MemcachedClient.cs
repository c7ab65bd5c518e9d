// Stand-in for the Enyim memcached client (not served): Get/Store/Remove, which Galbenia.Web's
// session table cache calls, over memcached's text protocol to a server on 127.0.0.1.
using System;
using System.Configuration;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using Enyim.Caching.Memcached;

namespace Enyim.Caching
{
    public class MemcachedClient
    {
        /// <summary>
        /// Unlike Enyim, which pools connections over a configured list of servers, this client
        /// keeps one connection to one server and runs one command at a time under sync.
        /// </summary>
        private const uint RawFlag = 1, StringFlag = 2, ObjectFlag = 3;
        private readonly string host;
        private readonly int port;
        private readonly object sync = new object();
        private TcpClient client;
        private Stream stream;

        /// <summary>
        /// The server from the appSetting "Memcached.Server" ("host:port"), else 127.0.0.1:11211.
        /// </summary>
        public MemcachedClient()
            : this(ConfigurationManager.AppSettings["Memcached.Server"] ?? "127.0.0.1:11211")
        {
        }

        public MemcachedClient(string server)
        {
            int colon = server.LastIndexOf(':');
            host = colon > 0 ? server.Substring(0, colon) : server;
            port = colon > 0 ? int.Parse(server.Substring(colon + 1)) : 11211;
        }

        /// <summary>
        /// default(T) when the key is missing or the server can't be reached.
        /// </summary>
        public T Get<T>(string key)
        {
            object value = Get(key);
            return value is T ? (T)value : default(T);
        }

        private object Get(string key)
        {
            return Run(() =>
            {
                Send("get " + key + "\r\n");
                string line = ReadLine();
                if (line == "END")
                {
                    return null;
                }
                string[] parts = line.Split(' ');
                if (parts.Length < 4 || parts[0] != "VALUE")
                {
                    throw new IOException("memcached: " + line);
                }
                uint flags = uint.Parse(parts[2]);
                byte[] data = ReadBytes(int.Parse(parts[3]));
                ReadLine();
                if (ReadLine() != "END")
                {
                    throw new IOException("memcached: missing END");
                }
                return Decode(flags, data);
            }, null);
        }

        /// <summary>
        /// Replace stores only an existing key, Set any; false when the server refused or can't
        /// be reached.
        /// </summary>
        public bool Store(StoreMode mode, string key, object value)
        {
            uint flags;
            byte[] data = Encode(value, out flags);
            string command = mode == StoreMode.Replace ? "replace" : "set";
            return (bool)Run(() =>
            {
                Send(command + " " + key + " " + flags + " 0 " + data.Length + "\r\n", data);
                return ReadLine() == "STORED";
            }, false);
        }

        public bool Remove(string key)
        {
            return (bool)Run(() =>
            {
                Send("delete " + key + "\r\n");
                return ReadLine() == "DELETED";
            }, false);
        }

        private object Run(Func<object> action, object failed)
        {
            lock (sync)
            {
                try
                {
                    if (client == null)
                    {
                        client = new TcpClient(host, port);
                        stream = new BufferedStream(client.GetStream());
                    }
                    return action();
                }
                catch (Exception ex) when (ex is IOException || ex is SocketException)
                {
                    Close();
                    return failed;
                }
            }
        }

        private void Close()
        {
            if (client != null)
            {
                client.Close();
            }
            client = null;
            stream = null;
        }

        private void Send(string line, byte[] data = null)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(line);
            stream.Write(bytes, 0, bytes.Length);
            if (data != null)
            {
                stream.Write(data, 0, data.Length);
                stream.Write(new byte[] { 13, 10 }, 0, 2);
            }
            stream.Flush();
        }

        private string ReadLine()
        {
            var sb = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) != -1)
            {
                if (b == '\n')
                {
                    return sb.ToString().TrimEnd('\r');
                }
                sb.Append((char)b);
            }
            throw new IOException("memcached: connection closed");
        }

        private byte[] ReadBytes(int count)
        {
            var data = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(data, read, count - read);
                if (n <= 0)
                {
                    throw new IOException("memcached: connection closed");
                }
                read += n;
            }
            return data;
        }

        private static byte[] Encode(object value, out uint flags)
        {
            if (value is byte[])
            {
                flags = RawFlag;
                return (byte[])value;
            }
            if (value is string)
            {
                flags = StringFlag;
                return Encoding.UTF8.GetBytes((string)value);
            }
            flags = ObjectFlag;
            using (var ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, value);
                return ms.ToArray();
            }
        }

        private static object Decode(uint flags, byte[] data)
        {
            switch (flags)
            {
                case RawFlag:
                    return data;
                case StringFlag:
                    return Encoding.UTF8.GetString(data);
                case ObjectFlag:
                    using (var ms = new MemoryStream(data))
                    {
                        return new BinaryFormatter().Deserialize(ms);
                    }
                default:
                    return data;
            }
        }
    }
}
