// Does the API gateway's part for a plug-in, and no more: loads the plug-in assembly, creates its
// [Controller] type for the given product, calls CallAPI for each function and request in turn on that
// one instance (as the gateway keeps a plug-in loaded across calls) and prints each reply as JSON on its line.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CommunicationLib;
using CommunicationLib.CommunicationInterface;
using Newtonsoft.Json;

namespace GatewayHost
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 6 || args.Length % 2 != 0)
            {
                Console.Error.WriteLine("usage: GatewayHost <plug-in dll> <product> <endpoint> <secret> (<function> <request json | @file>)...");
                return 2;
            }
            Assembly plugIn = Assembly.LoadFrom(Path.GetFullPath(args[0]));
            Type entry = plugIn.GetTypes().FirstOrDefault(t => typeof(IController).IsAssignableFrom(t)
                && t.GetCustomAttributes(typeof(ControllerAttribute), false).Cast<ControllerAttribute>().Any(a => a.Product == args[1]));
            if (entry == null)
            {
                Console.Error.WriteLine("no [Controller(Product = \"" + args[1] + "\")] in " + args[0]);
                return 3;
            }
            IController controller = (IController)Activator.CreateInstance(entry);
            for (int i = 4; i < args.Length; i += 2)
            {
                string request = args[i + 1].StartsWith("@") ? File.ReadAllText(args[i + 1].Substring(1)).Trim() : args[i + 1];
                Console.WriteLine(JsonConvert.SerializeObject(controller.CallAPI(args[2], args[3], args[i], request)));
            }
            return 0;
        }
    }
}
