using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;

namespace Autodesk.Electrical.Database
{
    /// <summary>
    /// Reads and writes the list strings kept in catalog cells. Entries are separated by ';'
    /// (a ';' inside double quotes or parentheses, as in a command symbol ("cmd" "a;b"), does not
    /// separate). The forms:
    /// - symbols (SYMBOL2D, SYMBOL3D): NAME or NAME|comment, e.g. "HPB11;VPB11|vertical";
    /// - pin lists (PINLIST, PEER_PINLIST): pins or pins:rest, e.g. "13,14:1;21,22:2:aux"; the key is
    ///   the pins, the value the rest (a pin type code, then optionally ':' and a comment);
    /// - coil pins (COILPINS, PEER_COILPINS): entries kept as they are, e.g. "A1:0;A2:0";
    /// - conductor lists (CONDUCTORLIST): colour:gauge, e.g. "BK:14;WH:14";
    /// - terminals: the level count (LEVELS) and four ','-separated lists with one entry per level:
    ///   descriptions, wires per connection, left pins and right pins.
    /// A parse that finds the same name twice returns null.
    /// </summary>
    public static class CatalogStringBuilder
    {
        private const char EntrySeparator = ';';
        private const char CommentSeparator = '|';
        private const char ValueSeparator = ':';
        private const char LevelSeparator = ',';

        public static OrderedDictionary ParseSymbolString(string symbols)
        {
            OrderedDictionary result = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);
            foreach (string entry in SplitEntries(symbols))
            {
                string name = entry;
                string comment = null;
                int bar = IndexOutside(entry, CommentSeparator);
                if (bar >= 0)
                {
                    name = entry.Substring(0, bar).Trim();
                    comment = entry.Substring(bar + 1).Trim();
                }
                if (result.Contains(name))
                    return null;
                result.Add(name, comment);
            }
            return result;
        }

        public static string GenerateSymbolString(OrderedDictionary symbols)
        {
            List<string> entries = new List<string>();
            if (symbols != null)
            {
                foreach (DictionaryEntry entry in symbols)
                {
                    string comment = entry.Value as string;
                    entries.Add(string.IsNullOrEmpty(comment) ? (string)entry.Key : entry.Key + CommentSeparator.ToString() + comment);
                }
            }
            return string.Join(EntrySeparator.ToString(), entries);
        }

        public static List<KeyValuePair<string, string>> ParsePinlistString(string pinlist)
        {
            List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string entry in SplitEntries(pinlist))
            {
                int colon = entry.IndexOf(ValueSeparator);
                string pins = colon >= 0 ? entry.Substring(0, colon).Trim() : entry;
                string rest = colon >= 0 ? entry.Substring(colon + 1).Trim() : string.Empty;
                if (!seen.Add(pins))
                    return null;
                result.Add(new KeyValuePair<string, string>(pins, rest));
            }
            return result;
        }

        public static string GeneratePinlistString(List<KeyValuePair<string, string>> pinlist)
        {
            List<string> entries = new List<string>();
            if (pinlist != null)
            {
                foreach (KeyValuePair<string, string> pair in pinlist)
                    entries.Add(string.IsNullOrEmpty(pair.Value) ? pair.Key : pair.Key + ValueSeparator.ToString() + pair.Value);
            }
            return string.Join(EntrySeparator.ToString(), entries);
        }

        public static List<string> ParseCoilPinslistString(string coilPins)
        {
            List<string> result = new List<string>();
            foreach (string entry in SplitEntries(coilPins))
            {
                if (result.Exists(e => string.Equals(e, entry, StringComparison.OrdinalIgnoreCase)))
                    return null;
                result.Add(entry);
            }
            return result;
        }

        public static string GenerateCoilPinslistString(List<string> coilPins)
        {
            return coilPins == null ? string.Empty : string.Join(EntrySeparator.ToString(), coilPins);
        }

        /// <summary>Colour to gauge, in the order of the cell.</summary>
        public static OrderedDictionary ParseConductorListString(string conductors)
        {
            OrderedDictionary result = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);
            foreach (string entry in SplitEntries(conductors))
            {
                int colon = entry.IndexOf(ValueSeparator);
                string color = colon >= 0 ? entry.Substring(0, colon).Trim() : entry;
                if (result.Contains(color))
                    return null;
                result.Add(color, colon >= 0 ? entry.Substring(colon + 1).Trim() : string.Empty);
            }
            return result;
        }

        public static string GenerateConductorListString(OrderedDictionary conductors)
        {
            List<string> entries = new List<string>();
            if (conductors != null)
            {
                foreach (DictionaryEntry entry in conductors)
                {
                    string gauge = entry.Value as string;
                    entries.Add(string.IsNullOrEmpty(gauge) ? (string)entry.Key : entry.Key + ValueSeparator.ToString() + gauge);
                }
            }
            return string.Join(EntrySeparator.ToString(), entries);
        }

        /// <summary>
        /// The levels of a terminal as an OrderedDictionary from the zero-based level (int) to its
        /// TerminalLevel. The level count comes from the first string, or from the longest list
        /// when the count is missing.
        /// </summary>
        public static object ParseTermStrings(string levels, string descriptions, string wiresPerConnection, string pinsLeft, string pinsRight)
        {
            string[] desc = SplitLevels(descriptions);
            string[] wpc = SplitLevels(wiresPerConnection);
            string[] left = SplitLevels(pinsLeft);
            string[] right = SplitLevels(pinsRight);
            int count;
            if (!int.TryParse((levels ?? string.Empty).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out count))
                count = Math.Max(Math.Max(desc.Length, wpc.Length), Math.Max(left.Length, right.Length));

            OrderedDictionary result = new OrderedDictionary();
            for (int i = 0; i < count; i++)
            {
                int wires;
                if (!int.TryParse(At(wpc, i), NumberStyles.Integer, CultureInfo.InvariantCulture, out wires))
                    wires = -1;
                result.Add(i, new TerminalLevel(At(desc, i), At(left, i), At(right, i), wires));
            }
            return result;
        }

        /// <summary>
        /// The reverse of ParseTermStrings: levels missing from the dictionary are written as empty
        /// entries, so the positions keep their level.
        /// </summary>
        public static void GenerateTermStrings(OrderedDictionary termLevels, ref string levels, ref string descriptions,
            ref string wiresPerConnection, ref string pinsLeft, ref string pinsRight)
        {
            int count = 0;
            if (termLevels != null)
            {
                foreach (DictionaryEntry entry in termLevels)
                    count = Math.Max(count, Convert.ToInt32(entry.Key, CultureInfo.InvariantCulture) + 1);
            }
            string[] desc = new string[count], wpc = new string[count], left = new string[count], right = new string[count];
            for (int i = 0; i < count; i++)
                desc[i] = wpc[i] = left[i] = right[i] = string.Empty;
            if (termLevels != null)
            {
                foreach (DictionaryEntry entry in termLevels)
                {
                    int i = Convert.ToInt32(entry.Key, CultureInfo.InvariantCulture);
                    TerminalLevel level = entry.Value as TerminalLevel;
                    if (level == null)
                        continue;
                    desc[i] = level.Description ?? string.Empty;
                    wpc[i] = level.WirePerConnection >= 0 ? level.WirePerConnection.ToString(CultureInfo.InvariantCulture) : string.Empty;
                    left[i] = level.PinLeft ?? string.Empty;
                    right[i] = level.PinRight ?? string.Empty;
                }
            }
            levels = count > 0 ? count.ToString(CultureInfo.InvariantCulture) : string.Empty;
            descriptions = JoinLevels(desc);
            wiresPerConnection = JoinLevels(wpc);
            pinsLeft = JoinLevels(left);
            pinsRight = JoinLevels(right);
        }

        private static string[] SplitLevels(string text)
        {
            return string.IsNullOrEmpty(text) ? new string[0] : text.Split(LevelSeparator);
        }

        private static string JoinLevels(string[] values)
        {
            // A list of empty entries only is no list.
            return Array.TrueForAll(values, string.IsNullOrEmpty) ? string.Empty : string.Join(LevelSeparator.ToString(), values);
        }

        private static string At(string[] values, int i)
        {
            return i < values.Length ? values[i].Trim() : string.Empty;
        }

        /// <summary>The trimmed, non-empty entries of a cell.</summary>
        private static List<string> SplitEntries(string text)
        {
            List<string> entries = new List<string>();
            if (string.IsNullOrEmpty(text))
                return entries;
            StringBuilder current = new StringBuilder();
            int depth = 0;
            bool quoted = false;
            foreach (char c in text)
            {
                if (c == '"')
                    quoted = !quoted;
                else if (!quoted && c == '(')
                    depth++;
                else if (!quoted && c == ')' && depth > 0)
                    depth--;
                if (c == EntrySeparator && !quoted && depth == 0)
                {
                    AddEntry(entries, current.ToString());
                    current.Clear();
                }
                else
                {
                    current.Append(c);
                }
            }
            AddEntry(entries, current.ToString());
            return entries;
        }

        private static void AddEntry(List<string> entries, string entry)
        {
            entry = entry.Trim();
            if (entry.Length > 0)
                entries.Add(entry);
        }

        /// <summary>The first position of c outside double quotes and parentheses, or -1.</summary>
        private static int IndexOutside(string text, char c)
        {
            int depth = 0;
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (ch == '"')
                    quoted = !quoted;
                else if (!quoted && ch == '(')
                    depth++;
                else if (!quoted && ch == ')' && depth > 0)
                    depth--;
                else if (ch == c && !quoted && depth == 0)
                    return i;
            }
            return -1;
        }
    }
}
