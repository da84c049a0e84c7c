using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using aDb = Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Electrical
{
    /// <summary>
    /// Provides utilities for browsing and looking up tables, and also contains a GetList function
    /// that exchanges information with various other AutoCAD Electrical functions.
    /// </summary>
    public class AceCommonUtil
    {
        #region Autocad Function Result Buffer codes

        public const int RTREAL = 5001;   //lisp 2.5 real   dxf 40
        public const int RTSHORT = 5003;   //lisp 2.5 integer dxf 50  short int
        public const int RTSTR = 5005;   //lisp 2.5 text string  dxf 0302
        public const int RTLONG = 5010;   //long
        public const int RTNIL = 5019;    //               dxf 0102

        #endregion

        /// <summary>
        /// uses the catalog lookup function in AutoCAD Electrical
        /// </summary>
        public static string GetList(string tablename)
        {
            // The first value names the host function that Invoke calls. The rest are passed to it
            // in order as strings.
            ResultBuffer rb = new ResultBuffer(new TypedValue(RTSTR, "c:ace_cb_catalog_lookup"),
                new TypedValue(RTSTR, tablename),
                new TypedValue(RTSTR, "@mfg"),
                new TypedValue(RTSTR, "@cat"),
                new TypedValue(RTSTR, "@asm"),
                new TypedValue(RTSTR, "nil"));

            ResultBuffer res = Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(rb);
            if (res == null)
                return null;
            // A reply whose text form is nine characters or fewer counts as no match, and the
            // caller gets null. A longer reply with fewer than two items gets an empty string from
            // parseList instead.
            if (res.ToString().Length <= 9)
            {
                // nothing was returned.
                res.Dispose();
                return null;
            }
            string result = parseList(res.ToString());
            res.Dispose();
            return (result);
        }

        /// <summary>
        /// Returns an empty string unless the first value of the reply is a string.
        /// </summary>
        public static string FindFile()
        {
            string FileName = "";
            ResultBuffer rb = new ResultBuffer(new TypedValue(RTSTR, "c:ace_cb_figure_mccdb_fnam"));

            ResultBuffer res = Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(rb);

            if (res == null)
                return (FileName);
            TypedValue[] arr = res.AsArray();
            if (arr.Length >= 1)
            {
                if (arr[0].TypeCode == RTSTR)
                {
                    FileName = (string)arr[0].Value;
                }
            }

            res.Dispose();
            return (FileName);
        }

        /// <summary>
        /// parse the list that is obtained using GetList
        /// </summary>
        /// <param name="res">raw string output</param>
        /// <returns>cleaned string</returns>
        public static string parseList(string res)
        {
            List<object> items = SplitToItems(res);

            // Only the first two items are read, as manufacturer and catalog number, and any
            // further items are ignored. Example: contents X and Y give "MFG=X;CAT=Y".
            if (items.Count >= 2)
            {
                string mfg = ((LispListItem)items[0]).GetContent();
                string cat = ((LispListItem)items[1]).GetContent();
                string szfinalRes = string.Format("MFG={0};CAT={1}", mfg, cat);
                return szfinalRes;
            }
            return "";
        }

        public static List<object> SplitToItems(string source)
        {
            List<object> llistItems = new List<object>();
            // Drops the outer pair of characters, so the source must be at least two characters
            // long. Example: "((5005,X)(5005,Y))" becomes "(5005,X)(5005,Y)", which splits into
            // "(5005,X", "(5005,Y" and a trailing empty piece.
            source = source.Substring(1, source.Length - 2);
            string[] szaPairs = source.Split(')');

            for (int i = 0; i < szaPairs.Length; i++)
            {
                szaPairs[i] = szaPairs[i].TrimStart('(');
                string[] pair = szaPairs[i].Split(',');
                // Pieces that do not split into exactly two parts on a comma are skipped,
                // including that trailing empty piece.
                if (pair.Length == 2)
                {
                    int code = 0;
                    // A code that does not parse is stored as 0.
                    int.TryParse(pair[0], out code);
                    LispListItem item = new LispListItem(code, pair[1]);
                    llistItems.Add(item);
                }
            }
            return llistItems;
        }
    }

    /// <summary>
    /// class that stores the code (integer) and the actual value (string)
    /// this is status used for all lisp items/results.
    /// </summary>
    public class LispListItem
    {
        int code;
        object content;
        public LispListItem(int code, object content)
        {
            this.code = code;
            this.content = content;
        }

        public string GetContent()
        {
            return content.ToString();
        }
    }
}
