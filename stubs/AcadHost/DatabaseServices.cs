// Stand-in for the CAD host's API: the value types passed between LISP and .NET (TypedValue,
// ResultBuffer), the drawing database with its object events, and the host's file search.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct TypedValue
    {
        public TypedValue(int typeCode) : this(typeCode, null)
        {
        }

        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; private set; }
        public object Value { get; private set; }

        /// <summary>
        /// "(5005,X)": the type code and the value, "(5019,)" for a value of null.
        /// </summary>
        public override string ToString()
        {
            return "(" + TypeCode + "," + Value + ")";
        }
    }

    /// <summary>
    /// A list of typed values. ToString gives "((5005,X)(5005,Y))".
    /// </summary>
    public class ResultBuffer : IEnumerable, IDisposable
    {
        private readonly List<TypedValue> m_values = new List<TypedValue>();
        private GCHandle m_handle;

        public ResultBuffer()
        {
        }

        public ResultBuffer(params TypedValue[] values)
        {
            m_values.AddRange(values);
        }

        public void Add(TypedValue value)
        {
            m_values.Add(value);
        }

        public TypedValue[] AsArray()
        {
            return m_values.ToArray();
        }

        public ResultBufferEnumerator GetEnumerator()
        {
            return new ResultBufferEnumerator(m_values);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// A handle that Create turns back into this buffer; there is no native memory here.
        /// </summary>
        public IntPtr UnmanagedObject
        {
            get
            {
                if (!m_handle.IsAllocated)
                {
                    m_handle = GCHandle.Alloc(this);
                }
                return GCHandle.ToIntPtr(m_handle);
            }
        }

        public static ResultBuffer Create(IntPtr unmanagedPointer, bool autoDelete)
        {
            return (ResultBuffer)GCHandle.FromIntPtr(unmanagedPointer).Target;
        }

        public void Dispose()
        {
            if (m_handle.IsAllocated)
            {
                m_handle.Free();
            }
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder("(");
            foreach (TypedValue value in m_values)
            {
                text.Append(value.ToString());
            }
            return text.Append(")").ToString();
        }
    }

    public class ResultBufferEnumerator : IEnumerator
    {
        private readonly List<TypedValue> m_values;
        private int m_index = -1;

        internal ResultBufferEnumerator(List<TypedValue> values)
        {
            m_values = values;
        }

        public TypedValue Current { get { return m_values[m_index]; } }

        object IEnumerator.Current { get { return Current; } }

        public bool MoveNext()
        {
            return ++m_index < m_values.Count;
        }

        public void Reset()
        {
            m_index = -1;
        }
    }

    public struct ObjectId
    {
        public bool IsValid { get; set; }
        public bool IsErased { get; set; }
    }

    public class DBObject
    {
        public ObjectId Id { get; set; }
    }

    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(DBObject dbObject)
        {
            DBObject = dbObject;
        }

        public DBObject DBObject { get; private set; }
    }

    public class ObjectErasedEventArgs : ObjectEventArgs
    {
        public ObjectErasedEventArgs(DBObject dbObject) : base(dbObject)
        {
        }
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);
    public delegate void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e);

    /// <summary>
    /// The drawing database. The stand-in holds no drawing, so its events are never raised.
    /// </summary>
    public class Database
    {
        public event ObjectEventHandler ObjectAppended;
        public event ObjectErasedEventHandler ObjectErased;
        public event ObjectEventHandler ObjectModified;
    }

    public enum FindFileHint
    {
        Default = 0
    }

    public class HostApplicationServices
    {
        private static readonly HostApplicationServices s_current = new HostApplicationServices();

        public static HostApplicationServices Current { get { return s_current; } }

        /// <summary>
        /// Registry key of the product; the part after the last ':' is the language id.
        /// </summary>
        public string MachineRegistryProductRootKey { get { return @"Software\CADHost\R1.0:409"; } }

        /// <summary>
        /// Finds a file by name: an existing rooted path as is, else in the current folder, else in
        /// the folders of the support path (environment variable ACE_SUPPORT_PATH, separated by
        /// the path separator). Throws when the file is not found.
        /// </summary>
        public string FindFile(string fileName, Database database, FindFileHint hint)
        {
            List<string> folders = new List<string> { Directory.GetCurrentDirectory() };
            folders.AddRange((Environment.GetEnvironmentVariable("ACE_SUPPORT_PATH") ?? "").Split(new[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries));
            foreach (string folder in folders)
            {
                string path = Path.Combine(folder, fileName);
                if (File.Exists(path))
                {
                    return Path.GetFullPath(path);
                }
            }
            throw new Runtime.Exception(Runtime.ErrorStatus.FileNotFound, fileName);
        }
    }
}
