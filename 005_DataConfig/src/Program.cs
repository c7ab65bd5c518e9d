/*
 * Starts the WinForms app. It loads dependent assemblies from embedded resources, builds the
 * StructureMap container, then shows FormMain.
 */
using ConfigGuide.Util;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ConfigGuide
{
    static class Program
    {

        [STAThread]
        static void Main()
        {
            // The handler is hooked before the bootstrapper and form run, so assemblies they need
            // for the first time can be found.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            new StructureMapBootstrapper();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormMain());
        }

        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string assemblyName = new AssemblyName(args.Name).Name;

            //注意：此处代码以资源文件夹内结构为依据。如更改代码，应注意资源文件夹内应用程序的结构和对应关系不发生变化。

            if (assemblyName.EndsWith("resources"))
            {
                // Satellite resource assemblies are not served from resources. Returning null lets
                // the runtime's normal lookup decide.
                return null;
            }

            // Resource keys use underscores, so "A.B" is looked up as "A_B".
            assemblyName = assemblyName.Replace(".", "_");
            byte[] buffer = ResourcesExtension.GetResource(assemblyName);
            // A missing or empty resource returns null, and the load fails as usual.
            if (buffer == null || buffer.Length == 0) return null;
            return Assembly.Load(buffer);
        }
    }
}
