using System;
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
    public sealed class StandIn : IDisposable
    {
        public readonly SqlServerStandInProcess Server = SqlServerStandInProcess.Start(
            Path.Combine(SqlServerStandInProcess.RepoRoot(), "stubs", "SqlServerStandIn", "data"));

        /// <summary>The secret: a connection string in the wizard's format.</summary>
        public string Secret => Server.ConnectionString("FZDEMO");

        public void Dispose() => Server.Dispose();

        public static ReplyEntity Call(string secret, string fun, object request)
            => new AppEntry().CallAPI("127.0.0.1", secret, fun, request as string ?? JsonConvert.SerializeObject(request));

        public JToken Data(string fun, object request)
        {
            ReplyEntity reply = Call(Secret, fun, request);
            if (reply.Code != 0) throw new Exception(fun + ": " + reply.Code + " " + JsonConvert.SerializeObject(reply.Data));
            return JToken.FromObject(reply.Data);
        }

        /// <summary>Runs examples/GatewayHost as a person would, and parses the reply it prints.</summary>
        public static JObject RunGatewayHost(string secret, string fun, string request)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory, file = Path.GetTempFileName();
            File.WriteAllText(file, request);
            var psi = new ProcessStartInfo("mono", string.Join(" ", "\"" + Path.Combine(dir, "GatewayHost.exe") + "\"",
                "\"" + Path.Combine(dir, "EvdaTra.dll") + "\"", "FZ.NET", "127.0.0.1", "\"" + secret + "\"", fun, "\"@" + file + "\""))
            { UseShellExecute = false, RedirectStandardOutput = true };
            using (var p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                if (!p.WaitForExit(60000)) throw new TimeoutException("GatewayHost");
                File.Delete(file);
                return JObject.Parse(output);
            }
        }
    }
}
