/*
 * Bridges AutoLISP calls and the catalog browser. It reads lookup arguments from a ResultBuffer
 * into a CatLkupData and finds the catalog and footprint .mdb databases by checking project,
 * settings and configured folders in a fixed order. It also packs DataTable rows, column
 * descriptions and string lists back into ResultBuffers of typed values that Lisp reads as nested
 * lists. File lookup runs through getEnvValidFilePath, which joins a cached global folder value
 * with a file name and keeps the path only if the file exists, and through findAcadeFile, the last
 * step of both database searches. All members are static and share no mutable state, and each
 * buffer builder returns null when its main input is null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

using AceProjectUtil = AceMgdUtils.ProjectUtil;
using AceGeneralUtil = AceMgdUtils.General;

using Autodesk.Electrical.SharedControl;

namespace Autodesk.Electrical.AceCatalogBrowser
{
    /// <summary>
    /// Static helpers and constants only; no member keeps state between calls, so the methods can
    /// be called in any order.
    /// </summary>
    public class LispUtil
    {
        /// <summary>
        /// Result-type codes stored in each TypedValue's TypeCode. The code here treats RTLB as
        /// opening a list and RTLE as closing it, and matches RTSTR, RTSHORT, RTLONG, RTREAL and
        /// RTNIL against incoming values. Builders cast these codes to short because TypedValue
        /// takes a short type code.
        /// </summary>
        public const int RTREAL = 5001;
        public const int RTSHORT = 5003;
        public const int RTSTR = 5005;
        public const int RT3DPOINT = 5009;
        public const int RTLONG = 5010;
        public const int RTLB = 5016;
        public const int RTLE = 5017;
        public const int RTNIL = 5019;
        public const int RTT = 5021;

        /// <summary>
        /// Fragments of Lisp text; oneStr is sent as the last element of every reply built by
        /// createLookupReturnBuf.
        /// </summary>
        public const string spaceStr=" " ;
        public const string nilStr="nil";
        public const string oneStr ="1";

        public const string listStartStr="(list";
        public const string listStartBracket="(";
        public const string listEndStr=")";
        public const string doubleQuoteStr = "\"";
        /// <summary>
        /// Family names that processCatLookupInput compares, ignoring case, to set IsPLCIO or
        /// IsTRMS.
        /// </summary>
        const string TRMS_FAMILY = "TRMS";
        const string PLCIO_FAMILY = "PLCIO";
        /// <summary>
        /// Returns whatever getCatalogDatabaseFilePath finds, which is an empty string when no
        /// database exists.
        /// </summary>
        public static string getCatalogFile()
        {
            return getCatalogDatabaseFilePath();
        }
        /// <summary>
        /// Returns whatever getFootprintDatabaseFilePath finds, which is an empty string when no
        /// database exists.
        /// </summary>
        internal static string getFootprintFile()
        {
            return getFootprintDatabaseFilePath();
        }

        /// <summary>
        /// Fills catalogData from up to two top-level Lisp lists in args and returns false only
        /// when either argument is null. The first list supplies nine values by position, and the
        /// second supplies the list box suffix and the block-name filter flag. Values outside a
        /// list, and any list after the second, are skipped. A flag given as a string that is not a
        /// number makes int.Parse throw, and nothing here catches it.
        /// </summary>
        static internal bool processCatLookupInput(ResultBuffer args, CatLkupData catalogData)
        {
            if (args == null || catalogData == null )
                return false;
            // listCount numbers the top-level lists seen so far, isListType says a list is open,
            // and itrListItemCount is the position of the next value inside the current list.
            int listCount = 0;
            bool isListType = false;
            int itrListItemCount = 0;
            foreach (TypedValue tV in args)
            {
                // An RTLB opens a list only when none is open. Nesting is not tracked, so an inner
                // RTLB just takes up a position and the first RTLE closes the outer list.
                if (tV.TypeCode == LispUtil.RTLB && isListType == false)
                {
                    isListType = true;
                    listCount++;
                    itrListItemCount = 0;
                    continue;
                }
                else if (tV.TypeCode == LispUtil.RTLE && isListType == true)
                {
                    isListType = false;
                    continue;
                }

                // Position decides the field. For ("path" "TBL" "NUM" "MFG" "" "TYPE" "PLCIO"
                // "SUB" 0), the seventh value sets FamilyName and IsPLCIO, and the ninth sets
                // IsCable to false. A value of the wrong type at a position is ignored but still
                // moves the position on.
                if (listCount == 1 && isListType == true)
                {
                    switch (itrListItemCount)
                    {
                        case 0://dbfilenamepath
                            if (tV.TypeCode == LispUtil.RTSTR)
                                catalogData.DBFileName = (string)tV.Value;
                            break;
                        case 1://tablename
                            if (tV.TypeCode == LispUtil.RTSTR)
                                catalogData.TableName = (string)tV.Value;
                            break;
                        case 2://catalognum
                            if (tV.TypeCode == LispUtil.RTSTR)
                                catalogData.CatalogNum = (string)tV.Value;
                            break;
                        case 3://mfg
                            if (tV.TypeCode == LispUtil.RTSTR)
                                catalogData.Mfg = (string)tV.Value;
                            break;
                        case 4://assemblycode
                            if (tV.TypeCode == LispUtil.RTSTR)
                                catalogData.AssemblyCode = (string)tV.Value;
                            break;
                        case 5://type
                            if (tV.TypeCode == LispUtil.RTSTR)
                                catalogData.Type = (string)tV.Value;
                            break;
                        case 6://familyname
                            // Only a true flag is ever set here; a family matching neither name
                            // leaves IsPLCIO and IsTRMS as they were.
                            if (tV.TypeCode == LispUtil.RTSTR)
                            {
                                catalogData.FamilyName = (string)tV.Value;
                                if (catalogData.FamilyName.Equals(PLCIO_FAMILY, StringComparison.OrdinalIgnoreCase))
                                    catalogData.IsPLCIO = true;
                                else if (catalogData.FamilyName.Equals(TRMS_FAMILY, StringComparison.OrdinalIgnoreCase))
                                    catalogData.IsTRMS = true;
                            }
                            break;
                        case 7://subfamilyname
                            if (tV.TypeCode == LispUtil.RTSTR)
                                catalogData.SubfamilyName = (string)tV.Value;
                            break;
                        case 8://cablecatalog
                            // The cable flag may come as a string or an integer, and any value
                            // above zero means cable. So "2" and 2 both set IsCable, while "0", 0
                            // or a negative value clear it.
                            if (tV.TypeCode == LispUtil.RTSTR )
                                catalogData.IsCable = (int.Parse((string)tV.Value) >0) ;
                            else if ( tV.TypeCode == LispUtil.RTSHORT || tV.TypeCode == LispUtil.RTLONG )
                            {
                                int val = int.Parse(tV.Value.ToString());
                                catalogData.IsCable = val > 0 ? true : false;
                            }
                            break;
                    }
                    ++itrListItemCount;
                    continue;
                }
                if (listCount == 2 && isListType == true)
                {
                    // Once four positions of the second list are passed, this break leaves the
                    // whole foreach, so nothing later in args is read.
                    if (itrListItemCount > 3)
                        break;
                    switch (itrListItemCount)
                    {
                        case 0://listboxtype
                            if (tV.TypeCode == (short)LispUtil.RTSTR)
                                catalogData.ListBoxDefSuffix = (string)tV.Value;
                            break;
                        case 1://blocknamefilter
                            // The filter flag is inverted: 0 or nil sets IsFilterByBLKNAM to true,
                            // and any other number, such as "1" or 1, sets it to false.
                            if (tV.TypeCode == (short)LispUtil.RTSTR)
                                catalogData.IsFilterByBLKNAM = int.Parse((string)tV.Value) == 0;
                            else if (tV.TypeCode == (short)LispUtil.RTSHORT || tV.TypeCode == (short)LispUtil.RTLONG)
                            {
                                int val = int.Parse((tV.Value).ToString());
                                catalogData.IsFilterByBLKNAM = (0 == val);
                            }
                            else if (tV.TypeCode == (short)LispUtil.RTNIL)
                                catalogData.IsFilterByBLKNAM = true;
                            break;
                    }
                    ++itrListItemCount;
                    continue;
                }
            }
            // True is returned even when args holds no list at all; catalogData is then left
            // untouched.
            return true;
        }

        /// <summary>
        /// Builds the flat eight-string reply to a lookup: the database path, the row's catalog
        /// number, manufacturer, assembly code, web link and text value, a family name, and a
        /// closing "1". It returns null when catInfo is null. catalogData must not be null because
        /// its TableName is read.
        /// </summary>
        static internal ResultBuffer createLookupReturnBuf(CatLkupData catalogData, RowInfo catInfo)
        {
            if (catInfo == null)
                return null;
            ResultBuffer trueResult = new ResultBuffer();

            string family = string.Empty;
            // The family is sent only when it differs, ignoring case, from the table that was
            // searched. A table "PB" with row family "pb" sends an empty string, while a row
            // family "PB2" sends "PB2".
            if (!catalogData.TableName.Equals(catInfo.FamilyName, StringComparison.CurrentCultureIgnoreCase))
            { 
                family = catInfo.FamilyName;
            }

            trueResult = new ResultBuffer();
            trueResult.Add(new TypedValue((short)LispUtil.RTSTR, catalogData.DBFileName));
            trueResult.Add(new TypedValue((short)LispUtil.RTSTR, catInfo.CatalogNum));
            trueResult.Add(new TypedValue((short)LispUtil.RTSTR, catInfo.Mfg));
            trueResult.Add(new TypedValue((short)LispUtil.RTSTR, catInfo.AssemblyCode));
            trueResult.Add(new TypedValue((short)LispUtil.RTSTR, catInfo.Weblink));
            trueResult.Add(new TypedValue((short)LispUtil.RTSTR, catInfo.TextVal));
            trueResult.Add(new TypedValue((short)LispUtil.RTSTR, family));
            trueResult.Add(new TypedValue((short)LispUtil.RTSTR, LispUtil.oneStr));
            return trueResult;
        }

        /// <summary>
        /// Used to get the catalog database file path
        /// </summary>
        /// <returns>return the catalog database absolute file path</returns>
        internal static string getCatalogDatabaseFilePath()
        {
            // Search order is: project-named _cat.mdb, default_cat.mdb beside the project, the
            // custom path from the project settings, the user folder, the catalog folder, and then
            // the general file search. The first file that exists wins. The result is an empty
            // string, not null, when nothing is found.
            string catalogFile = string.Empty;
            // The project-folder checks run only when the active project file exists on disk. For
            // a project file named Plant1 in folder F, the candidates are F\Plant1_cat.mdb and
            // then F\default_cat.mdb.
            string curProjFile = AceProjectUtil.GetActiveProjectFileName();
            if (File.Exists(curProjFile))
            {
                // Start with the default name
                catalogFile = Path.Combine(Path.GetDirectoryName(curProjFile), (Path.GetFileNameWithoutExtension(curProjFile) + "_cat.mdb"));
                if (File.Exists(catalogFile))
                    return (catalogFile);
                
                // Fall back to older default of one DB for all projects
                catalogFile = Path.Combine(Path.GetDirectoryName(curProjFile), "default_cat.mdb");
                if (File.Exists(catalogFile))
                    return (catalogFile);
            }

            // See if our project settings include our own catalog file
            int iDBType = 0;
            // The custom catalog path is checked before the folder searches, so a default_cat.mdb
            // found there does not hide a configured custom database.
            if ((AceProjectUtil.GetProjectSetting(AceProjectUtil.SETTING_CATALOG_DB_AVAILABLE_TYPE, ref iDBType)) && (iDBType == (int)AceProjectUtil.CatalogDBAvailableType.CUSTOM_CATALOG_DB)
                && (AceProjectUtil.GetProjectSetting(AceProjectUtil.SETTING_CATALOG_DB_PATH, ref catalogFile)) && (File.Exists(catalogFile)))
            {
                return catalogFile;
            }

            // Still no luck, so get the catalog path setting
            if(!string.IsNullOrEmpty((catalogFile = getEnvValidFilePath("GBL_wd_usr", "default_cat.mdb"))))
                return (catalogFile);
            // getEnvValidFilePath returns null when the global value is empty or the file is
            // absent, so each check falls through to the next folder.
            if (!string.IsNullOrEmpty((catalogFile = getEnvValidFilePath("GBL_wd_catalogs", "default_cat.mdb"))))
                return (catalogFile);
            // findAcadeFile is called with options 0, so its named-set, catalog and plc subfolder
            // checks are off; the catalog folder is covered by the check above. A null from
            // findAcadeFile counts as a miss here.
            if (!string.IsNullOrEmpty((catalogFile = findAcadeFile(0, "default_cat.mdb"))))
                return (catalogFile);

            return string.Empty;
        }

        /// <summary>
        /// gets the absolute path of footprint database
        /// </summary>
        /// <returns></returns>
        internal static string getFootprintDatabaseFilePath()
        {
            // Follows getCatalogDatabaseFilePath with footprint_lookup.mdb names, but has no
            // custom-path project setting and adds GBL_wd_pnl before the general search. The first
            // existing file wins, and a miss returns an empty string.
            string fPintFile = string.Empty;
            string curProjFile = AceProjectUtil.GetActiveProjectFileName();
            if (File.Exists(curProjFile))
            {
                // Start with the default name
                fPintFile = Path.Combine(Path.GetDirectoryName(curProjFile), (Path.GetFileNameWithoutExtension(curProjFile) + "_footprint_lookup.mdb"));
                if (File.Exists(fPintFile))
                    return (fPintFile);

                // Fall back to older default of one DB for all projects
                fPintFile = Path.Combine(Path.GetDirectoryName(curProjFile), "footprint_lookup.mdb");
                if (File.Exists(fPintFile))
                    return (fPintFile);
            }

            // Still no luck, so get the catalog path setting
            if (!string.IsNullOrEmpty((fPintFile = getEnvValidFilePath("GBL_wd_usr", "footprint_lookup.mdb"))))
                return (fPintFile);
            if (!string.IsNullOrEmpty((fPintFile = getEnvValidFilePath("GBL_wd_catalogs", "footprint_lookup.mdb"))))
                return (fPintFile);
            // GBL_wd_pnl is searched only for the footprint database, after the user and catalog
            // folders.
            if (!string.IsNullOrEmpty((fPintFile = getEnvValidFilePath("GBL_wd_pnl", "footprint_lookup.mdb"))))
                return (fPintFile);
            // With options 0, findAcadeFile tries the user, project, support, DocSet and install
            // folders. It also tries the AutoCAD search paths, either first or last depending on
            // WD_ACADPATHFIRST.
            if (!string.IsNullOrEmpty((fPintFile = findAcadeFile(0, "footprint_lookup.mdb"))))
                return (fPintFile);

            return string.Empty;
        }

       /// <summary>
       /// Looks for filename in the AutoCAD search paths when WD_ACADPATHFIRST is "1", then in the
       /// GBL_wd_usr folder, then beside the active project file. It returns the first existing
       /// path or null. findAcadeFile calls it first, so this order decides which copy wins when
       /// the same name is in several places.
       /// </summary>
       internal static string getPathUnderUserOrProject(string filename)
        {
            string filePath = string.Empty;
            // Check if AutoCAD environment is set to search
            // support paths first. This is not recommended
            // because it can cause confusion as to what file
            // is being loaded!
            bool searchAcadFirst = (AceGeneralUtil.GetCachedGblValue("WD_ACADPATHFIRST") == "1");
            if (searchAcadFirst)
            {
                // Any AutoCAD runtime exception from FindFile is swallowed, and the search goes on
                // with the user folder.
                try
                {
                    filePath = HostApplicationServices.Current.FindFile(filename, null, FindFileHint.Default);
                    if (File.Exists(filePath))
                        return (filePath);
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                    // no op
                }
            }

            // No luck, check the user path
            filePath = Path.Combine(AceGeneralUtil.GetCachedGblValue("GBL_wd_usr"), filename);
            if (File.Exists(filePath))
                return (filePath);

            string prjFile = AceProjectUtil.GetActiveProjectFileName();
            // The project folder is tried only when the project file itself exists.
            if (File.Exists(prjFile))
            {
                filePath = Path.Combine(Path.GetDirectoryName(prjFile), filename);
                if (File.Exists(filePath))
                    return (filePath);
            }

            return null;
        }

        /// <summary>
        /// Get the set files directory.
        /// </summary>
        /// <returns></returns>
        internal static string getSetFilesPath()
        {
            // WD_SET_FILES must name an existing directory; otherwise null is returned and
            // findAcadeFile skips the named-set check.
            string folderpath = AceGeneralUtil.GetCachedGblValue("WD_SET_FILES");
            if (!Directory.Exists(folderpath))
                return null;

            return folderpath;
        }

        /// <summary>
        /// Attempts to find the file specified. We look in several different
        /// locations in order and stop at the first hit.
        ///   Order;
        ///      Named set folder (only if options say so)
        ///      User folder
        ///      Current project folder
        ///      Support, catalog and install folders
        ///      AutoCAD support paths (searched first if so configured, which is not recommended!!!!)
        ///      
        /// </summary>
        /// <param name="options">options to extend the search.</param>
        /// <param name="filename">filename of file to find.</param>
        /// <returns>filepath or null if not found</returns>
        internal static string findAcadeFile(int options, string filename)
        {
            // Before we waste any time, make sure we have a valid file path
            // to begin with. If we do then we are done!
            if (Path.IsPathRooted(filename) && File.Exists(filename))
                return (filename);


            // A rooted path that exists was returned as is above; a relative name, or a rooted one
            // that is missing, goes through the folder search below.
            string filePath = string.Empty;

            // Check named sets
            if ((options & (int)SearchPathOptions.Option_NamedSets) == (int)SearchPathOptions.Option_NamedSets)
            {
                // options is a set of SearchPathOptions bits, each tested with a mask, so they
                // combine. For example, Option_NamedSets | Option_CatalogPath turns on both the
                // set-files folder and the GBL_wd_catalogs check.
                string setFilesPath = getSetFilesPath();
                if (!string.IsNullOrEmpty(setFilesPath))
                {
                    filePath = Path.Combine(setFilesPath, filename);
                    if (File.Exists(filePath))
                        return (filePath);
                }
            }

            // Look for file in current project and user path. This is also
            // seperated out because we will allow override below.
            filePath = getPathUnderUserOrProject(filename);
            // getPathUnderUserOrProject returns null on a miss, so the empty check must come
            // before File.Exists.
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                return filePath;

            // Then look in the rest of the calculated build of the search path
            if (!string.IsNullOrEmpty(filePath = getEnvValidFilePath("GBL_wd_sup_alt", filename)))
                return (filePath);
            // The catalog folder is searched only when Option_CatalogPath is set, after the
            // GBL_wd_sup_alt folder.
            if ((options & (int)SearchPathOptions.Option_CatalogPath) == (int)SearchPathOptions.Option_CatalogPath)
            {
                if (!string.IsNullOrEmpty(filePath = getEnvValidFilePath("GBL_wd_catalogs", filename)))
                    return (filePath);
            }
            // With Option_DocSetComponent, the plc subfolder of GBL_wd_DocSetWDBase is searched
            // before that folder itself, so base\plc\file wins over base\file.
            if ((options & (int)SearchPathOptions.Option_DocSetComponent) == (int)SearchPathOptions.Option_DocSetComponent)
            {
                if (!string.IsNullOrEmpty(filePath = getEnvValidFilePath("GBL_wd_DocSetWDBase", filename, "plc")))
                    return (filePath);
            }
            // The remaining folders are tried in a fixed order: GBL_wd_DocSetWDBase,
            // GBL_wd_DocSetBase, GBL_wd_sup, then GBL_wd_BaseInstall.
            if (!string.IsNullOrEmpty(filePath = getEnvValidFilePath("GBL_wd_DocSetWDBase", filename)))
                return (filePath);
            if (!string.IsNullOrEmpty(filePath = getEnvValidFilePath("GBL_wd_DocSetBase", filename)))
                return (filePath);
            if (!string.IsNullOrEmpty(filePath = getEnvValidFilePath("GBL_wd_sup", filename)))
                return (filePath);
            if (!string.IsNullOrEmpty(filePath = getEnvValidFilePath("GBL_wd_BaseInstall", filename)))
                return (filePath);


            // If AutoCAD environment is set to search support paths first, 
            // did not find other file so just fallback to seeing if
            // file is on an AutoCAD path. This is not recommended
            // because it can cause confusion as to what file
            // is being loaded!
            bool searchAcadFirst = (AceGeneralUtil.GetCachedGblValue("WD_ACADPATHFIRST") == "1");
            // The AutoCAD paths are searched here only when getPathUnderUserOrProject did not
            // already search them first, so each call asks FindFile at most once.
            if (!searchAcadFirst)
            {
                try
                {
                    filePath = HostApplicationServices.Current.FindFile(filename, null, FindFileHint.Default);
                    if (File.Exists(filePath))
                        return (filePath);
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                    // no op
                }
            }

            // Done checking project, user, and support file paths. Nothing found,
            // so return null.
            return null;
        }

        /// <summary>
        /// return the file path if environment variable is setted and file is there.
        /// </summary>
        /// <param name="envvarname">environment variable name.</param>
        /// <param name="filename">the file which to check availablity.</param>
        /// <param name="relativepath">null if it is empty.</param>
        /// <returns>file path if it is found.</returns>
        private static string getEnvValidFilePath(string envvarname, string filename, string relativepath = null)
        {
            // An empty or missing global value returns null without touching the disk.
            string environmentvariable = AceGeneralUtil.GetCachedGblValue(envvarname);
            if (string.IsNullOrEmpty(environmentvariable))
                return null;

            // The optional subfolder sits between the base and the file: base "B", filename
            // "x.mdb" and relativepath "plc" give B\plc\x.mdb, and without relativepath the result
            // is B\x.mdb.
            string findpath = string.IsNullOrEmpty(relativepath) ? Path.Combine(environmentvariable, filename) : Path.Combine(environmentvariable, relativepath, filename);
            if (!File.Exists(findpath))
                return null;

            return findpath;
        }

        /// <summary>
        /// Fills the resultbuffer with the table data
        /// </summary>
        /// <param name="table">Datatable which has table data</param>
        /// <returns>Returns resultbuffer</returns>
        internal static ResultBuffer createTableReturnBuf(DataTable table)
        {
            if (table == null)
                return null;

            // Builds one outer list holding one list per row, with cells in column order. A table
            // with columns Id (Int32) and Name (String) and rows (7, "A") and (8, null) becomes
            // ((7 "A") (8 "")).
            ResultBuffer trueResult = new ResultBuffer();
            trueResult.Add(new TypedValue((short)LispUtil.RTLB));
            foreach (DataRow dr in table.Rows)
            {
                trueResult.Add(new TypedValue((short)LispUtil.RTLB));
                int colCount = table.Columns.Count;
                for (int i = 0; i < colCount; i++)
                {
                    // A DBNull cell switches on the empty string, falls to default, and is sent as
                    // the empty text of DBNull.ToString. Otherwise the column's type name picks
                    // the Lisp type, and any unlisted type, such as String, DateTime or Boolean,
                    // is sent as its ToString text.
                    switch (dr[i] is DBNull ? "" : table.Columns[i].DataType.ToString())
                    {
                        // Convert.ToInt32 throws OverflowException for a 64-bit or unsigned value
                        // outside the Int32 range, and nothing here catches it.
                        case "System.Int32" :
                        case "System.UInt32" :
                        case "System.Int64"  :
                        case "System.UInt64" :
                            // Converted, not unboxed, so a cell of any of these types gives its
                            // value when it fits; the same holds for the short and double cases below.
                            trueResult.Add(new TypedValue((short)RTLONG,Convert.ToInt32(dr[i])));
                            break;
                        case "System.Int16":
                        case "System.UInt16":
                            // A UInt16 value above 32767 makes Convert.ToInt16 throw in the same
                            // way.
                            trueResult.Add(new TypedValue((short)RTSHORT,Convert.ToInt16(dr[i])));
                            break;
                        case "System.Double" :
                        case "System.Decimal" :
                            // Decimal cells become double, so digits beyond double precision are
                            // rounded.
                            trueResult.Add(new TypedValue((short)RTREAL,Convert.ToDouble(dr[i])));
                           break;
                        default:
                            trueResult.Add(new TypedValue((short)RTSTR, (dr[i]).ToString()));
                            break;
                    }
                }
                trueResult.Add(new TypedValue((short)LispUtil.RTLE));
            }
            trueResult.Add(new TypedValue((short)LispUtil.RTLE));
            return trueResult;
        }

        /// <summary>
        /// Describes columns for Lisp as (((name type size) ...)). table holds one row per column
        /// with ColumnName, DataType and ColumnSize fields, and tableSchema supplies the DataColumn
        /// whose AutoIncrement marks an autonumber. An auto-incrementing System.Int32 column "ID"
        /// of size 4 gives ("ID" "A" 4).
        /// </summary>
        static internal ResultBuffer createFieldSpecReturnBuf(DataTable table, DataTable tableSchema)
        {
            if (table == null)
                return null;
            // The editor is fetched up front so an exception while building can be written to the
            // command line; this line needs an active document.
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            ResultBuffer trueResult = new ResultBuffer();
            try
            {
                trueResult.Add(new TypedValue((short)LispUtil.RTLB));
                trueResult.Add(new TypedValue((short)LispUtil.RTLB));
                foreach (DataRow dr in table.Rows)
                {
                    string columnName = dr["ColumnName"].ToString();
                    string netType = dr["DataType"].ToString();
                    object size = dr["ColumnSize"];
                    trueResult.Add(new TypedValue((short)LispUtil.RTLB));
                    trueResult.Add(new TypedValue((short)LispUtil.RTSTR, columnName));
                    string lispType = convertNetTypeToLispType(netType, IsColumnAutoNumber(columnName, tableSchema));
                    trueResult.Add(new TypedValue((short)LispUtil.RTSTR, lispType));
                    // ColumnSize is passed as the boxed object from the schema row under the
                    // RTLONG code.
                    trueResult.Add(new TypedValue((short)LispUtil.RTLONG, size));
                    trueResult.Add(new TypedValue((short)LispUtil.RTLE));
                }
                trueResult.Add(new TypedValue((short)LispUtil.RTLE));
                trueResult.Add(new TypedValue((short)LispUtil.RTLE));
            }
            catch (System.Exception exc)
            {
                // After an error, the message goes to the command line and the buffer built up to
                // that point is returned.
                ed.WriteMessage(exc.ToString());
            }

            return trueResult;
        }

        /// <summary>
        /// Looks the column up by name in tableSchema. A name not found there gives a null column,
        /// so reading AutoIncrement throws, and the caller's catch reports it.
        /// </summary>
        static private bool IsColumnAutoNumber(string columnName, System.Data.DataTable tableSchema)
        {
            return tableSchema.Columns[columnName].AutoIncrement;
        }

        /// <summary>
        /// Maps a full .NET type name, as written by Type.ToString, to a one-letter code. Byte,
        /// 16-bit and 32-bit integers give "I", or "A" when autonumber; 64-bit integers give "L"
        /// even when autonumber; Decimal and Double give "R"; DateTime and DateTimeOffset give "D".
        /// Any other name, such as "System.Guid" or "System.Single", falls back to "S".
        /// </summary>
        static private string convertNetTypeToLispType(string netType, bool isAutoNumber)
        {
            if (typeof(System.Int32).ToString() == netType || typeof(System.UInt32).ToString() == netType ||
                typeof(System.UInt16).ToString() == netType || typeof(System.Int16).ToString() == netType ||
                typeof(System.Byte).ToString() == netType)
            {
                if (!isAutoNumber)
                {
                    return "I";
                }
                return "A";
            }
            if (typeof(System.Int64).ToString() == netType || typeof(System.UInt64).ToString() == netType)
            {
                return "L";
            }
            if (typeof(System.Decimal).ToString() == netType || typeof(System.Double).ToString() == netType)
            {
                return "R";
            }
            if (typeof(System.String).ToString() == netType)
            {
                return "S";
            }
            if (typeof(System.Boolean).ToString() == netType)
            {
                return "B";
            }
            if (typeof(System.DateTime).ToString() == netType || typeof(System.DateTimeOffset).ToString() == netType)
            {
                return "D";
            }
            return "S";
        }

        /// <summary>
        /// Sends each row as a list of dotted pairs of column name and cell text, all inside one
        /// outer list. Columns Id and Name with the row (7, "A") give ((("Id" . "7") ("Name" .
        /// "A"))). Every value is sent as a string, whatever the column type.
        /// </summary>
        static internal ResultBuffer createRecordsReturnBuf(ref DataTable table)
        {
            if (table == null)
                return null;
           
            ResultBuffer trueResult = new ResultBuffer();
            try
            {
                trueResult.Add(new TypedValue((short)LispUtil.RTLB));
                int colCount=table.Columns.Count;
                foreach (DataRow dr in table.Rows)
                {
                    trueResult.Add(new TypedValue((short)LispUtil.RTLB));
                    for (int i = 0; i < colCount; i++)
                    {
                        trueResult.Add(new TypedValue((short)LispUtil.RTLB));
                        trueResult.Add(new TypedValue((short)LispUtil.RTSTR, table.Columns[i].ColumnName));
                        object val = dr[i];
                        // A DBNull cell is not null, but its ToString is the empty string, so it
                        // still reaches Lisp as "".
                        if (val == null)
                            val = string.Empty;
                        trueResult.Add(new TypedValue((short)LispUtil.RTSTR, val.ToString()));
                        // The DottedPair code ends the pair opened by the RTLB above in place of
                        // an RTLE, so Lisp reads (name . value) rather than a two-item list.
                        trueResult.Add(new TypedValue((short)LispDataType.DottedPair));
                    }
                    trueResult.Add(new TypedValue((short)LispUtil.RTLE));
                }
                trueResult.Add(new TypedValue((short)LispUtil.RTLE));
            }
            catch (System.Exception)
            {
            }
            // Exceptions are swallowed, and whatever was added before the failure is returned.
            return trueResult;
        }

        /// <summary>
        /// Wraps the strings in one Lisp list in their given order. An empty list gives an empty
        /// Lisp list, and a null list gives null.
        /// </summary>
        static internal ResultBuffer createStringListReturnBuf(List<string> strList)
        {
            if (strList == null)
                return null;
           
            ResultBuffer trueResult = new ResultBuffer();
            try
            {
                trueResult.Add(new TypedValue((short)LispUtil.RTLB));
                foreach (string str in strList)
                {
                    trueResult.Add(new TypedValue((short)LispUtil.RTSTR, str));
                }
                trueResult.Add(new TypedValue((short)LispUtil.RTLE));
            }
            catch (System.Exception)
            {
            }
            return trueResult;
        }

        /// <summary>
        /// Reads field/value pairs from args starting just after index i. RTLB and RTLE are skipped
        /// where a field is expected, so each pair may sit in its own list, but the item right
        /// after a field is always taken as its value. With i at a command name followed by ("MFG"
        /// "AB") ("CAT" "100"), the result is [(MFG, AB), (CAT, 100)].
        /// </summary>
        internal static bool GetFieldDataList(ResultBuffer args, int i, out List<Tuple<string, string>> fieldDataList)
        {
            TypedValue[] tvArr = args.AsArray();
            fieldDataList = new List<Tuple<string, string>>();
            int count = tvArr.Length;
            // i is advanced first, so the item at the caller's index is never read.
            i++;
            for (; i < count; i++)
            {
                if (tvArr[i].TypeCode == LispUtil.RTLE || tvArr[i].TypeCode == LispUtil.RTLB)
                    continue;
                if (i > count && tvArr[i].TypeCode != LispUtil.RTSTR)
                    return (false);
                string field = tvArr[i].Value.ToString();
                i++;
                // A field in the last position has no value to pair with, so false is returned;
                // pairs read before it stay in fieldDataList.
                if (i >= count)
                    return (false);
                string data = tvArr[i].Value.ToString();
                Tuple<string, string> fieldDataPair = new Tuple<string, string>(field, data);
                fieldDataList.Add(fieldDataPair);
            }
            return (true);
        }

        internal static void LogExceptionToDebugWindow(System.Exception ex)
        {
        }

    }//end of class
}//end of namespace
