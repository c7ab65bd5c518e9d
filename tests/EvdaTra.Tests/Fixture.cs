using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using CommunicationLib.Entitys;
using EvdaTra;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tests.Shared;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace EvdaTra.Tests
{
    /// <summary>The stand-in with the shipped FZDEMO account set, and calls into the plug-in as the gateway makes them.</summary>
    public class StandIn : IDisposable
    {
        /// <summary>
        /// Started by the field initializer when the fixture is constructed.
        /// </summary>
        public readonly SqlServerStandInProcess Server = SqlServerStandInProcess.Start(
            Path.Combine(SqlServerStandInProcess.RepoRoot(), "stubs", "SqlServerStandIn", "data"));

        /// <summary>The secret: a connection string in the wizard's format.</summary>
        public string Secret => Server.ConnectionString("FZDEMO");

        public void Dispose()
        {
            Server.Dispose();
            // The host folder exists only after a first Host call.
            if (host != null) Directory.Delete(host, true);
        }

        /// <summary>Runs one SQL query on FZDEMO and returns its first value.</summary>
        public object Scalar(string sql, params object[] values)
        {
            // Each query opens its own connection, and both the connection and the command are
            // disposed after it.
            using (var connection = new SqlConnection(Secret))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                // Values bind by position as @p0, @p1 and so on; Stock passes four values, for @p0
                // to @p3.
                for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
                return command.ExecuteScalar();
            }
        }

        /// <summary>The stock of one goods, colour and size in one stock.</summary>
        public decimal Stock(string ptypeid, string ktypeid, int color, int size)
            => Convert.ToDecimal(Scalar("select isnull(sum(Qty),0) from Goodsstockdetail where ptypeid=@p0 and ktypeid=@p1 and ColorID=@p2 and SizeId=@p3", ptypeid, ktypeid, color, size));

        /// <summary>
        /// Created lazily on the first Host call and reused for the rest of the fixture's life.
        /// </summary>
        string host;

        /// <summary>
        /// Calls a gated Order function through a copy of GatewayHost whose config names this
        /// stand-in's secret, as a deployer does.
        /// </summary>
        public JObject Host(string fun, object request, string secret = null)
        {
            if (host == null)
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                // A GUID in the folder name keeps each fixture's copy separate.
                host = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "gatewayhost-" + Guid.NewGuid().ToString("N"))).FullName;
                foreach (string file in new[] { "GatewayHost.exe", "CommunicationLib.dll", "Newtonsoft.Json.dll" })
                    File.Copy(Path.Combine(dir, file), Path.Combine(host, file));
                File.WriteAllText(Path.Combine(host, "GatewayHost.exe.config"), new System.Xml.Linq.XElement("configuration", new System.Xml.Linq.XElement("appSettings",
                    new System.Xml.Linq.XElement("add", new System.Xml.Linq.XAttribute("key", Controller.OrderController.TestSecretKey), new System.Xml.Linq.XAttribute("value", Secret)))).ToString());
            }
            // A given secret replaces Secret only on the command line; the copied config still
            // holds the fixture's own secret. A string request is passed as it is, and any other
            // request is serialized to JSON.
            return RunGatewayHost(secret ?? Secret, fun, request as string ?? JsonConvert.SerializeObject(request), host);
        }

        public static ReplyEntity Call(string secret, string fun, object request)
            => new AppEntry().CallAPI("127.0.0.1", secret, fun, request as string ?? JsonConvert.SerializeObject(request));

        public JToken Data(string fun, object request)
        {
            ReplyEntity reply = Call(Secret, fun, request);
            // Any nonzero code becomes an exception carrying the code and the reply data as JSON.
            if (reply.Code != 0) throw new Exception(fun + ": " + reply.Code + " " + JsonConvert.SerializeObject(reply.Data));
            return reply.Data == null ? null : JToken.FromObject(reply.Data);
        }

        /// <summary>Runs examples/GatewayHost as a person would, and parses the reply it prints.</summary>
        public static JObject RunGatewayHost(string secret, string fun, string request, string hostDir = null)
        {
            // The request goes into a temp file and is passed as an "@path" argument.
            string dir = AppDomain.CurrentDomain.BaseDirectory, file = Path.GetTempFileName();
            File.WriteAllText(file, request);
            var psi = new ProcessStartInfo("mono", string.Join(" ", "\"" + Path.Combine(hostDir ?? dir, "GatewayHost.exe") + "\"",
                "\"" + Path.Combine(dir, "EvdaTra.dll") + "\"", "FZ.NET", "127.0.0.1", "\"" + secret + "\"", fun, "\"@" + file + "\""))
            { UseShellExecute = false, RedirectStandardOutput = true };
            using (var p = Process.Start(psi))
            {
                // Standard output is read to the end before waiting, so a full output pipe cannot
                // block the child.
                string output = p.StandardOutput.ReadToEnd();
                if (!p.WaitForExit(60000)) throw new TimeoutException("GatewayHost");
                File.Delete(file);
                // All of standard output must parse as one JSON object.
                return JObject.Parse(output);
            }
        }
    }
}
