// Stand-in for the CAD host's API: the application, its documents and their events, and the
// system variables. One drawing is open from the start, as in the host.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        private static readonly Dictionary<string, object> s_systemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "TILEMODE", (short)1 },
            { "CLEANSCREENSTATE", (short)0 },
            { "CMDNAMES", "" }
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static Windows.Window MainWindow { get; } = new Windows.Window();

        public static event SystemVariableChangedEventHandler SystemVariableChanged;

        public static object GetSystemVariable(string name)
        {
            object value;
            if (!s_systemVariables.TryGetValue(name, out value))
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, name);
            }
            return value;
        }

        /// <summary>
        /// Calls the LISP function named by the first value with the other values as its arguments:
        /// a [LispFunction] of a loaded assembly, else one of the electrical product's routines.
        /// Gives a buffer holding nil when the function returns nil.
        /// </summary>
        public static ResultBuffer Invoke(ResultBuffer args)
        {
            return global::AcadHost.Lisp.Invoke(args);
        }

        /// <summary>
        /// The host opens the help viewer; the stand-in names the topic on the command line.
        /// </summary>
        public static void InvokeHelp(string helpFile, string topic)
        {
            Console.WriteLine("Help: " + helpFile + " " + topic);
        }

        public static bool? ShowModalWindow(System.Windows.Window window)
        {
            return window.ShowDialog();
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get { return Core.Application.DocumentManager; } }

        public static ResultBuffer Invoke(ResultBuffer args)
        {
            return Core.Application.Invoke(args);
        }

        public static void InvokeHelp(string helpFile, string topic)
        {
            Core.Application.InvokeHelp(helpFile, topic);
        }
    }

    public class DocumentCollection
    {
        private readonly List<Document> m_documents = new List<Document> { new Document() };

        public Document MdiActiveDocument { get { return m_documents.Count > 0 ? m_documents[0] : null; } }

        public int Count { get { return m_documents.Count; } }

        public event DocumentLockModeChangedEventHandler DocumentLockModeChanged;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;
        public event DocumentCollectionEventHandler DocumentActivated;
    }

    public class Document
    {
        private readonly Queue<string> m_commandQueue = new Queue<string>();

        public Database Database { get; } = new Database();

        public Editor Editor { get; } = new Editor();

        public event CommandEventHandler CommandEnded;

        /// <summary>
        /// Queues the string for the command line; the start program runs it once the current
        /// command has ended.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            m_commandQueue.Enqueue(command);
        }

        internal Queue<string> CommandQueue { get { return m_commandQueue; } }

        internal void OnCommandEnded(string globalCommandName)
        {
            CommandEnded?.Invoke(this, new CommandEventArgs(globalCommandName));
        }
    }

    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(string globalCommandName)
        {
            GlobalCommandName = globalCommandName;
        }

        public string GlobalCommandName { get; private set; }
    }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; private set; }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentLockModeChangedEventArgs : EventArgs
    {
        public DocumentLockModeChangedEventArgs(string globalCommandName)
        {
            GlobalCommandName = globalCommandName;
        }

        public string GlobalCommandName { get; private set; }
    }

    public delegate void DocumentLockModeChangedEventHandler(object sender, DocumentLockModeChangedEventArgs e);

    public class SystemVariableChangedEventArgs : EventArgs
    {
        public SystemVariableChangedEventArgs(string name, bool changed)
        {
            Name = name;
            Changed = changed;
        }

        public string Name { get; private set; }
        public bool Changed { get; private set; }
    }

    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);
}
