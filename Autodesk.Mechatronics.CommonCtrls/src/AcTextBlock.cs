using System.Text.RegularExpressions;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// Text of the CAD host (tags, codes, labels) turned into plain text for the tree and grids.
    /// </summary>
    internal static class AcTextBlock
    {
        // Control codes of the CAD host's text: %%c diameter, %%d degree, %%p plus/minus, %%%
        // percent; %%u and %%o switch underline and overline and show nothing.
        private static readonly Regex _percentCodes = new Regex("%%([cdpuo%])", RegexOptions.IgnoreCase);

        // Formatting codes of multiline text: \S stacks a^b or a/b, the codes ending in ";" set
        // font, height, width, color, tracking, slant or alignment, \L \O \K switch lines.
        private static readonly Regex _mtextCodes = new Regex(@"\\S([^;]*);|\\[fFHWCcTQAp][^;]*;|\\[LlOoKk]|\\P|\\~|\\([\\{}])|[{}]");

        /// <summary>
        /// For example "{\fArial|b1;X1}\P%%c12" becomes "X1 Ø12". Null stays null.
        /// </summary>
        public static string ConvertToWellFormedAcText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            string result = _mtextCodes.Replace(text, m =>
            {
                if (m.Groups[1].Success)
                    return m.Groups[1].Value.Replace('^', '/').Replace('#', '/');
                if (m.Groups[2].Success)
                    return m.Groups[2].Value;
                if (m.Value == "\\P" || m.Value == "\\~")
                    return " ";
                return string.Empty;
            });

            return _percentCodes.Replace(result, m =>
            {
                switch (char.ToLowerInvariant(m.Groups[1].Value[0]))
                {
                    case 'c': return "\u00D8";
                    case 'd': return "\u00B0";
                    case 'p': return "\u00B1";
                    case '%': return "%";
                    default: return string.Empty;
                }
            });
        }
    }
}
