// Stand-in for the CAD host's API: the runtime types that plug-ins use to declare commands, LISP
// functions and their load hooks, and the host's exception.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        Transparent = 1,
        NoHistory = 2
    }

    /// <summary>
    /// Marks a method as a command; the start program finds it by GlobalName (case-insensitive).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags)
        {
            GroupName = groupName;
            GlobalName = globalName;
            LocalizedNameId = localizedNameId;
            Flags = flags;
        }

        public string GroupName { get; private set; }
        public string GlobalName { get; private set; }
        public string LocalizedNameId { get; private set; }
        public CommandFlags Flags { get; private set; }
    }

    /// <summary>
    /// Marks a method as a LISP function, called with the arguments in a ResultBuffer.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class LispFunctionAttribute : Attribute
    {
        public LispFunctionAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; private set; }
    }

    /// <summary>
    /// Load and unload hooks of a plug-in: the host calls Initialize after loading the assembly and
    /// Terminate when it shuts down.
    /// </summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    public enum ErrorStatus
    {
        OK = 0,
        InvalidInput,
        FileNotFound
    }

    public class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus, string message = null)
            : base(message ?? errorStatus.ToString())
        {
            ErrorStatus = errorStatus;
        }

        public ErrorStatus ErrorStatus { get; private set; }
    }

    /// <summary>
    /// Type codes of the values in a ResultBuffer.
    /// </summary>
    public enum LispDataType
    {
        Double = 5001,
        Int16 = 5003,
        Text = 5005,
        Int32 = 5010,
        ListBegin = 5016,
        ListEnd = 5017,
        DottedPair = 5018,
        Nil = 5019,
        T_atom = 5021
    }

    public enum LispReturnCode
    {
        Success = 5100
    }
}
