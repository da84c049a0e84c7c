using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

using AceBase = Autodesk.ACE;
using AceMgdUtils = Autodesk.ACE.ManagedUtilities;

namespace Autodesk.ACE.LispUtil {
	/// <summary>
	/// Summary description for LISP2NetUtils.
	/// These functions contain utilities which are needed by the lisp code to perform certain tasks (e.g. connection to a database) which cannot be performed with NET API (and GUI) functions.
	/// </summary>
	public class LispUtil {
		// Result buffer data type values
		public const int RTREAL = 5001;
		/// <summary>
		/// These codes must match the host's result buffer type codes; they are passed straight to
		/// TypedValue.
		/// </summary>
		public const int RTSHORT = 5003;
		public const int RTSTR = 5005;
		public const int RT3DPOINT = 5009;
		public const int RTLONG = 5010;
		public const int RTLB = 5016;
		public const int RTLE = 5017;
		public const int RTNIL = 5019;
		public const int RTT = 5021;

		// Some reoccuring definitions
		public const string spaceStr = " ";
		public const string nilStr = "nil";
		public const string oneStr = "1";
		public const string listStartStr = "(list";
		public const string listStartBracket = "(";
		public const string listEndStr = ")";
		public const string doubleQuoteStr = "\"";

		private const string TRMS_FAMILY = "TRMS";
		private const string PLCIO_FAMILY = "PLCIO";

		/// <summary>
		/// Get the full path to the catalog mdb file
		/// </summary>
		public static string getCatalogFile() {
			return getCatalogDatabaseFilePath();
		}

		internal static string getCatalogDatabaseFilePath() {
			string catalogFile = string.Empty;
			string activeProjectFile = AceMgdUtils.ProjectUtil.GetActiveProjectFileName();
			if (File.Exists(activeProjectFile)) {
				// The first choice is a catalog named after the project, e.g. C:\Proj\Demo.wdp
				// gives C:\Proj\Demo_cat.mdb.
				catalogFile = Path.Combine(Path.GetDirectoryName(activeProjectFile), Path.GetFileNameWithoutExtension(activeProjectFile) + "_cat.mdb");
				if (File.Exists(catalogFile)) {
					return catalogFile;
				}

				// MFC eSysCAD LoadCatalogList():
				// We test whether the active project has a catalog file.  However, MigrateProjects()
				// has already done some special processing to ensure the catalog file created from
				// a migrated project is named <project.mdb> not <project_migrate.mdb>.
				catalogFile = Path.Combine(Path.GetDirectoryName(activeProjectFile), "default_cat.mdb");
				if (File.Exists(catalogFile)) {
					return catalogFile;
				}
			}

			// The project's own default catalog is used only when load mode is 1 and that path
			// exists; it is checked before the folder searches, so a default_cat.mdb found there
			// does not hide it.
			int catalogLoadMode = 0;
			// if --> Project catalog load mode.
			if (AceMgdUtils.ProjectUtil.GetProjectSetting((int) AceMgdUtils.ProjectUtil.ProjectSettingType.WCatalogLoadMode,ref catalogLoadMode) && catalogLoadMode == 1 &&
			AceMgdUtils.ProjectUtil.GetProjectSetting((int) AceMgdUtils.ProjectUtil.ProjectSettingType.WCatalogDefault, ref catalogFile) && File.Exists(catalogFile)) {
				return catalogFile;
			}

			// User defined engineering content.
			if (!string.IsNullOrEmpty(catalogFile = getEnvValidFilePath("GBL_wd_usr", "default_cat.mdb"))) {
				return catalogFile;
			}

			// Defined in setups.mdb
			if (!string.IsNullOrEmpty(catalogFile = getEnvValidFilePath("GBL_wd_catalogs", "default_cat.mdb"))) {
				return catalogFile;
			}

			// Options 0 means the set-files, catalog and plc-subfolder steps in findAcadeFile are
			// skipped.
			if (!string.IsNullOrEmpty(catalogFile = findAcadeFile(0, "default_cat.mdb"))) {
				return catalogFile;
			}

			// Callers get an empty string, not null, when nothing is found.
			return string.Empty;
		}

		// Full path to the file under the user or project folder.
		internal static string getPathUnderUserOrProject(string filename) {
			string filename_UsrOrPrj = string.Empty;

			// 11/17/2007  pickup files under AutoCAD paths first.
			if ("1" == AceMgdUtils.General.GetCachedGblValue("WD_ACADPATHFIRST")) {
				try {
					// A failure from FindFile is swallowed so the search goes on to the user
					// folder.
					filename_UsrOrPrj = HostApplicationServices.Current.FindFile(filename, null, 0);
					if (File.Exists(filename_UsrOrPrj)) {
						return filename_UsrOrPrj;
					}
				} catch (Autodesk.AutoCAD.Runtime.Exception) {
					// fall through
				}
			}

			// The drawing's working user directory.
			filename_UsrOrPrj = Path.Combine(AceMgdUtils.General.GetCachedGblValue("GBL_wd_usr"), filename);
			if (File.Exists(filename_UsrOrPrj)) {
				return filename_UsrOrPrj;
			}

			// The parent folder of project file.
			string projectFile = AceMgdUtils.ProjectUtil.GetActiveProjectFileName();
			if (File.Exists(projectFile)) {
				filename_UsrOrPrj = Path.Combine(Path.GetDirectoryName(projectFile), filename);
				if (File.Exists(filename_UsrOrPrj)) {
					return filename_UsrOrPrj;
				}
			}

			// Null, not an empty string, means not found here.
			return null;
		}

		// Set files path
		internal static string getSetFilesPath() {
			string dir = AceMgdUtils.General.GetCachedGblValue("WD_SET_FILES");
			if (!Directory.Exists(dir)) {
				return null;
			}
			return dir;
		}

		/// <summary>
		/// When WD_ACADPATHFIRST is not set, or set file is 2, search sequence in MFC eSysCAD is:
		///		1, 18 -> current directory, dwg diretory
		///		8 -> WD_USR directory
		///		23 -> defined in wdproj.ini, local
		///		17 -> WD_SUP_ALT WD_USR
		///		1 -> GBL_wd_Catalog
		///		15 -> GBL_wd_DocSetWDBase "plc"
		///		15 -> GBL_wd_DocSetWDBase
		///		15 -> GBL_wd_DocSetBase
		///		15 -> GBL_wd_sup
		///		15 -> GBL_wd_BaseInstall
		///		no dialog -> searching the acad hierarchy.
		/// </summary>
		internal static string findAcadeFile(int options, string filename) {
			// A rooted path that exists is returned as is and skips every search; a rooted path
			// that does not exist still goes through the folder search.
			if (Path.IsPathRooted(filename) && File.Exists(filename)) {
				return filename;
			}

			string filename_full = string.Empty;

			//2 ASD Inspector-specific item
			if (0x04 == (options & 0x04)) {
				string setfilespath = getSetFilesPath();
				if (!string.IsNullOrEmpty(setfilespath)) {
					filename_full = Path.Combine(setfilespath, filename);
					if (File.Exists(filename_full)) {
						return filename_full;
					}
				}
			}

			filename_full = getPathUnderUserOrProject(filename);
			if (!string.IsNullOrEmpty(filename_full) && File.Exists(filename_full)) {
				return filename_full;
			}

			//17 the text file of list of projects, addin directories to be searched first.
			if (!string.IsNullOrEmpty(filename_full = getEnvValidFilePath("GBL_wd_sup_alt", filename))) {
				return filename_full;
			}

			// Option bit 0x01 also looks in GBL_wd_catalogs.
			if (0x01 == (options & 0x01)) {
				if (!string.IsNullOrEmpty(filename_full = getEnvValidFilePath("GBL_wd_catalogs", filename))) {
					return filename_full;
				}
			}

			// Option bit 0x02 looks in the "plc" subfolder of GBL_wd_DocSetWDBase before that
			// folder itself.
			if (0x02 == (options & 0x02)) {
				if (!string.IsNullOrEmpty(filename_full = getEnvValidFilePath("GBL_wd_DocSetWDBase", filename, "plc"))) {
					return filename_full;
				}
			}

			// Then GBL_wd_DocSetWDBase itself.
			if (!string.IsNullOrEmpty(filename_full = getEnvValidFilePath("GBL_wd_DocSetWDBase", filename))) {
				return filename_full;
			}

			//15 
			if (!string.IsNullOrEmpty(filename_full = getEnvValidFilePath("GBL_wd_DocSetBase", filename))) {
				return filename_full;
			}

			//15
			if (!string.IsNullOrEmpty(filename_full = getEnvValidFilePath("GBL_wd_sup", filename))) {
				return filename_full;
			}

			//15
			if (!string.IsNullOrEmpty(filename_full = getEnvValidFilePath("GBL_wd_BaseInstall", filename))) {
				return filename_full;
			}

			// WD_ACADPATHFIRST
			if ("1" != AceMgdUtils.General.GetCachedGblValue("WD_ACADPATHFIRST")) {
				try {
					filename_full = HostApplicationServices.Current.FindFile(filename, null, 0);
					if (File.Exists(filename_full)) {
						return filename_full;
					}
				} catch (Autodesk.AutoCAD.Runtime.Exception) {
				}
			}

			return null;
		}

		/// <summary>
		/// Returns null when the variable is unset or empty, or when the file is missing, so
		/// callers only need a null-or-empty check; relativepath, when given, sits between the
		/// folder and the file name.
		/// </summary>
		private static string getEnvValidFilePath(string envvarname, string filename, string relativepath = null) {
			string envvar_dir = AceMgdUtils.General.GetCachedGblValue(envvarname);
			if (string.IsNullOrEmpty(envvar_dir)) {
				return null;
			}

			string filename_with_folder = string.IsNullOrEmpty(relativepath) ? Path.Combine(envvar_dir, filename) : Path.Combine(envvar_dir, relativepath, filename);
			if (!File.Exists(filename_with_folder)) {
				return null;
			}

			return filename_with_folder;
		}
	} // End of class LispUtil
} // End of namespace Autodesk.ACE.LispUtil
