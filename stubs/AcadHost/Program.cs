// Stand-in for the CAD host: the start program. It does the host's part and no more: it loads a
// plug-in assembly, calls its IExtensionApplication.Initialize, runs a command or calls a LISP
// function, prints what the function returns, and calls Terminate at the end.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

namespace AcadHost
{
    public static class Program
    {
        private const string Usage =
            "Usage: AcadHost.exe <plugin.dll> <COMMANDNAME>\n" +
            "       AcadHost.exe <plugin.dll> <LispFunctionName> '(arg1 \"arg2\" ...)'";

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 2 && args.Length != 3)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            try
            {
                return Run(args[0], args[1], args.Length == 3 ? args[2] : null, Console.Out);
            }
            catch (System.Exception e)
            {
                Console.Error.WriteLine(e);
                return 1;
            }
        }

        /// <summary>
        /// Loads the plug-in, then runs the command of that name, or, with LISP arguments or when
        /// no command has that name, calls the LISP function and writes its result.
        /// </summary>
        public static int Run(string pluginPath, string name, string lispArguments, TextWriter output)
        {
            // The plug-in's own references are found beside it, as the host finds them.
            string folder = Path.GetDirectoryName(Path.GetFullPath(pluginPath));
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string file = Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            Assembly plugin = Assembly.LoadFrom(pluginPath);

            IExtensionApplication[] applications = Lisp.LoadableTypes(plugin)
                .Where(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => (IExtensionApplication)Activator.CreateInstance(t)).ToArray();
            foreach (IExtensionApplication application in applications)
            {
                // As the host does, a failing Initialize is reported and the plug-in stays loaded.
                try
                {
                    application.Initialize();
                }
                catch (System.Exception e)
                {
                    Console.Error.WriteLine(application.GetType().FullName + ".Initialize failed: " + e);
                }
            }
            try
            {
                if (lispArguments == null && RunCommand(name))
                {
                    RunQueuedCommands();
                }
                else
                {
                    output.WriteLine(Lisp.Print(Lisp.Call(name, lispArguments == null ? null : Lisp.Read(lispArguments))));
                }
            }
            finally
            {
                foreach (IExtensionApplication application in applications)
                {
                    application.Terminate();
                }
            }
            return 0;
        }

        private static bool RunCommand(string name)
        {
            MethodInfo command = Lisp.FindMethod<CommandMethodAttribute>(a => a.GlobalName, name);
            if (command == null)
            {
                return false;
            }
            Lisp.Run(command, null);
            Application.DocumentManager.MdiActiveDocument.OnCommandEnded(command.GetCustomAttribute<CommandMethodAttribute>().GlobalName);
            return true;
        }

        /// <summary>
        /// Runs what the command queued for the command line: "(name args...)" calls a LISP
        /// function, anything else names a command ("_." and "." prefixes as the host reads them),
        /// either a .NET command or a LISP-defined one (c:name).
        /// </summary>
        private static void RunQueuedCommands()
        {
            Document document = Application.DocumentManager.MdiActiveDocument;
            while (document.CommandQueue.Count > 0)
            {
                string text = document.CommandQueue.Dequeue().Trim();
                Match call = Regex.Match(text, @"^\(\s*([^\s()""]+)(.*)\)$", RegexOptions.Singleline);
                if (call.Success)
                {
                    Lisp.Call(call.Groups[1].Value, Lisp.Read("(" + call.Groups[2].Value + ")"));
                }
                else if (!RunCommand(text.TrimStart('_', '.')))
                {
                    Lisp.Call("c:" + text.TrimStart('_', '.'), null);
                }
            }
        }
    }
}
