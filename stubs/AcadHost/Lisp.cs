// Stand-in for the CAD host: its LISP side. It calls the [LispFunction] methods of the loaded
// assemblies and a small table of the electrical product's LISP routines, reads arguments written
// as a LISP list and prints results as LISP values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace AcadHost
{
    internal static class Lisp
    {
        /// <summary>
        /// The electrical product's LISP routines that the plug-ins call. The standards database
        /// file comes from the environment variable ACE_STANDARDS_DB (nil when unset); the catalog
        /// lookup dialog answers the user's pick from ACE_CATALOG_LOOKUP_ANSWER, written as a LISP
        /// list such as ("AB" "800T-A1A") (nil when unset); the others answer nil, which lets the
        /// calling code go on.
        /// </summary>
        private static readonly Dictionary<string, Func<ResultBuffer>> s_routines = new Dictionary<string, Func<ResultBuffer>>(StringComparer.OrdinalIgnoreCase)
        {
            { "c:ace_cb_figure_mccdb_fnam", () => ToBuffer(Environment.GetEnvironmentVariable("ACE_STANDARDS_DB")) },
            { "c:ace_cb_catalog_lookup", () => { string pick = Environment.GetEnvironmentVariable("ACE_CATALOG_LOOKUP_ANSWER"); return string.IsNullOrEmpty(pick) ? ToBuffer(null) : Read(pick); } },
            { "c:AEICONMENU", () => ToBuffer(null) },
            { "do_use_dlg", () => ToBuffer(null) },
            { "wd_pins_luk4_pinlist", () => ToBuffer(null) },
            { "wd_bomr_do_q_bom", () => ToBuffer(null) },
            { "wd_sym_bypass_INSUNITS", () => ToBuffer(null) },
            { "wd_sym_restore_INSUNITS", () => ToBuffer(null) },
            { "c:wd_inscat_main_wrapper", () => ToBuffer(null) }
        };

        private static readonly Dictionary<Type, object> s_instances = new Dictionary<Type, object>();

        /// <summary>
        /// The first value names the function, the others are its arguments.
        /// </summary>
        internal static ResultBuffer Invoke(ResultBuffer args)
        {
            TypedValue[] values = args.AsArray();
            TypedValue[] rest = values.Skip(1).ToArray();
            object result = Call((string)values[0].Value, rest.Length == 0 ? null : new ResultBuffer(rest));
            return result as ResultBuffer ?? ToBuffer(result);
        }

        /// <summary>
        /// Calls a [LispFunction] of a loaded assembly, else a routine of the table; gives what the
        /// function returns.
        /// </summary>
        internal static object Call(string name, ResultBuffer args)
        {
            MethodInfo function = FindMethod<LispFunctionAttribute>(a => a.GlobalName, name);
            if (function != null)
            {
                return Run(function, new object[] { args });
            }
            Func<ResultBuffer> routine;
            if (s_routines.TryGetValue(name, out routine))
            {
                return routine();
            }
            throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "No LISP function " + name);
        }

        /// <summary>
        /// The method of a loaded plug-in assembly whose attribute has the name (case-insensitive).
        /// </summary>
        internal static MethodInfo FindMethod<TAttribute>(Func<TAttribute, string> nameOf, string name) where TAttribute : Attribute
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !a.GlobalAssemblyCache))
            {
                foreach (Type type in LoadableTypes(assembly))
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(Loads))
                    {
                        if (method.GetCustomAttributes<TAttribute>().Any(a => string.Equals(nameOf(a), name, StringComparison.OrdinalIgnoreCase)))
                        {
                            return method;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The types of the assembly that load here: a type or method built on an assembly missing
        /// here (e.g. WPF under Mono) holds no command this host can run.
        /// </summary>
        internal static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            // Both calls load the type in full, fields and methods.
            return types.Where(t => Loads(() => { typeof(IExtensionApplication).IsAssignableFrom(t); t.GetMethods(); }));
        }

        private static bool Loads(MethodInfo method)
        {
            return Loads(() => { method.GetCustomAttributes(); method.GetParameters(); });
        }

        private static bool Loads(Action load)
        {
            try
            {
                load();
                return true;
            }
            catch (System.Exception e) when (e is TypeLoadException || e is FileNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs a static method, or an instance method on the one instance of its class.
        /// </summary>
        internal static object Run(MethodInfo method, object[] args)
        {
            object target = null;
            if (!method.IsStatic && !s_instances.TryGetValue(method.DeclaringType, out target))
            {
                // This stub keeps one instance per class for the whole run. AutoCAD instead
                // creates a separate instance of the class for each document that calls an
                // instance command or LISP method.
                target = Activator.CreateInstance(method.DeclaringType);
                s_instances.Add(method.DeclaringType, target);
            }
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// A value returned to LISP as a buffer: nil for null or false, T for true.
        /// </summary>
        internal static ResultBuffer ToBuffer(object value)
        {
            if (value == null || false.Equals(value))
            {
                return new ResultBuffer(new TypedValue((int)LispDataType.Nil));
            }
            if (true.Equals(value))
            {
                return new ResultBuffer(new TypedValue((int)LispDataType.T_atom));
            }
            if (value is short)
            {
                return new ResultBuffer(new TypedValue((int)LispDataType.Int16, value));
            }
            if (value is int)
            {
                return new ResultBuffer(new TypedValue((int)LispDataType.Int32, value));
            }
            if (value is double)
            {
                return new ResultBuffer(new TypedValue((int)LispDataType.Double, value));
            }
            return new ResultBuffer(new TypedValue((int)LispDataType.Text, value.ToString()));
        }

        /// <summary>
        /// Reads arguments written as a LISP list, e.g. (1 "a" 2.5 nil T ("x" "y") ("k" . "v")):
        /// nested lists become ListBegin .. ListEnd, dotted pairs ListBegin .. DottedPair, an
        /// empty nested list nil. Gives null for "()".
        /// </summary>
        internal static ResultBuffer Read(string text)
        {
            int pos = 0;
            ResultBuffer values = new ResultBuffer();
            SkipSpace(text, ref pos);
            if (pos == text.Length || text[pos] != '(')
            {
                throw new FormatException("The arguments must be a LISP list, e.g. (\"a\" 1).");
            }
            pos++;
            ReadList(text, ref pos, values, false);
            SkipSpace(text, ref pos);
            if (pos != text.Length)
            {
                throw new FormatException("Text after the list: " + text.Substring(pos));
            }
            return values.AsArray().Length == 0 ? null : values;
        }

        private static void ReadList(string text, ref int pos, ResultBuffer values, bool nested)
        {
            for (;;)
            {
                SkipSpace(text, ref pos);
                if (pos == text.Length)
                {
                    throw new FormatException("A ')' is missing.");
                }
                if (text[pos] == ')')
                {
                    pos++;
                    if (nested)
                    {
                        values.Add(new TypedValue((int)LispDataType.ListEnd));
                    }
                    return;
                }
                if (nested && text[pos] == '.' && (pos + 1 == text.Length || char.IsWhiteSpace(text[pos + 1])))
                {
                    pos++;
                    ReadItem(text, ref pos, values);
                    SkipSpace(text, ref pos);
                    if (pos == text.Length || text[pos] != ')')
                    {
                        throw new FormatException("A dotted pair must end after its second value.");
                    }
                    pos++;
                    values.Add(new TypedValue((int)LispDataType.DottedPair));
                    return;
                }
                ReadItem(text, ref pos, values);
            }
        }

        private static void ReadItem(string text, ref int pos, ResultBuffer values)
        {
            SkipSpace(text, ref pos);
            if (pos == text.Length)
            {
                throw new FormatException("A value is missing.");
            }
            if (text[pos] == '(')
            {
                pos++;
                SkipSpace(text, ref pos);
                if (pos < text.Length && text[pos] == ')')
                {
                    pos++;
                    values.Add(new TypedValue((int)LispDataType.Nil));
                    return;
                }
                values.Add(new TypedValue((int)LispDataType.ListBegin));
                ReadList(text, ref pos, values, true);
                return;
            }
            if (text[pos] == '"')
            {
                StringBuilder value = new StringBuilder();
                for (pos++; pos < text.Length && text[pos] != '"'; pos++)
                {
                    if (text[pos] == '\\' && pos + 1 < text.Length)
                    {
                        pos++;
                        // This stub reads only \n and \t as escapes, and any other escaped
                        // character stands for itself, so "\r" gives "r". AutoLISP reads \r as a
                        // carriage return and \e as escape.
                        value.Append(text[pos] == 'n' ? '\n' : text[pos] == 't' ? '\t' : text[pos]);
                    }
                    else
                    {
                        value.Append(text[pos]);
                    }
                }
                if (pos == text.Length)
                {
                    throw new FormatException("A '\"' is missing.");
                }
                pos++;
                values.Add(new TypedValue((int)LispDataType.Text, value.ToString()));
                return;
            }
            int start = pos;
            while (pos < text.Length && !char.IsWhiteSpace(text[pos]) && text[pos] != '(' && text[pos] != ')' && text[pos] != '"')
            {
                pos++;
            }
            string atom = text.Substring(start, pos - start);
            int integer;
            double real;
            if (atom.Equals("nil", StringComparison.OrdinalIgnoreCase))
            {
                values.Add(new TypedValue((int)LispDataType.Nil));
            }
            else if (atom.Equals("T", StringComparison.OrdinalIgnoreCase))
            {
                values.Add(new TypedValue((int)LispDataType.T_atom));
            }
            else if (int.TryParse(atom, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer))
            {
                values.Add(integer >= short.MinValue && integer <= short.MaxValue
                    ? new TypedValue((int)LispDataType.Int16, (short)integer)
                    : new TypedValue((int)LispDataType.Int32, integer));
            }
            else if (double.TryParse(atom, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
            {
                values.Add(new TypedValue((int)LispDataType.Double, real));
            }
            else
            {
                throw new FormatException("Unknown symbol: " + atom);
            }
        }

        private static void SkipSpace(string text, ref int pos)
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
            {
                pos++;
            }
        }

        /// <summary>
        /// A returned value as LISP prints it: a buffer of one value gives that value, a buffer of
        /// several values a list of them.
        /// </summary>
        internal static string Print(object value)
        {
            ResultBuffer buffer = value as ResultBuffer ?? ToBuffer(value);
            Stack<List<string>> lists = new Stack<List<string>>();
            lists.Push(new List<string>());
            foreach (TypedValue item in buffer.AsArray())
            {
                switch ((LispDataType)item.TypeCode)
                {
                    case LispDataType.ListBegin:
                        lists.Push(new List<string>());
                        break;
                    case LispDataType.ListEnd:
                    case LispDataType.DottedPair:
                        if (lists.Count > 1)
                        {
                            List<string> items = lists.Pop();
                            if (item.TypeCode == (int)LispDataType.DottedPair && items.Count > 1)
                            {
                                items.Insert(items.Count - 1, ".");
                            }
                            lists.Peek().Add(items.Count == 0 ? "nil" : "(" + string.Join(" ", items) + ")");
                        }
                        break;
                    default:
                        lists.Peek().Add(Atom(item));
                        break;
                }
            }
            while (lists.Count > 1)
            {
                List<string> items = lists.Pop();
                lists.Peek().Add("(" + string.Join(" ", items) + ")");
            }
            List<string> top = lists.Pop();
            return top.Count == 0 ? "nil" : top.Count == 1 ? top[0] : "(" + string.Join(" ", top) + ")";
        }

        private static string Atom(TypedValue item)
        {
            switch ((LispDataType)item.TypeCode)
            {
                case LispDataType.Nil:
                    return "nil";
                case LispDataType.T_atom:
                    return "T";
                case LispDataType.Text:
                    return "\"" + (item.Value ?? "").ToString().Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
                case LispDataType.Double:
                    // Reals print with round-trip precision here, so 1/3 prints as
                    // 0.3333333333333333. AutoLISP prints reals with about six significant digits,
                    // as 0.333333.
                    string real = Convert.ToDouble(item.Value).ToString("R", CultureInfo.InvariantCulture);
                    return real.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0 ? real + ".0" : real;
                default:
                    return Convert.ToString(item.Value, CultureInfo.InvariantCulture) ?? "nil";
            }
        }
    }
}
