// Does the API gateway's part for a plug-in, and no more: loads the plug-in assembly, creates its
// [Controller] type for the given product, calls CallAPI once and prints the reply as JSON.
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
            if (args.Length != 6)
            {
                Console.Error.WriteLine("usage: GatewayHost <plug-in dll> <product> <endpoint> <secret> <function> <request json | @file>");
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
            string request = args[5].StartsWith("@") ? File.ReadAllText(args[5].Substring(1)).Trim() : args[5];
            IController controller = (IController)Activator.CreateInstance(entry);
            Console.WriteLine(JsonConvert.SerializeObject(controller.CallAPI(args[2], args[3], args[4], request)));
            return 0;
        }
    }
}
