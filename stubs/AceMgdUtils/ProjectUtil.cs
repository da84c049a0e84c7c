// Stand-in for the electrical product's native core: the settings of the active project. The
// project file comes from the environment variable ACE_ACTIVE_PROJECT and each setting from the
// environment variable ACE_PROJECT_<name of the setting in ProjectInfoSettings>.
using System;

namespace AceMgdUtils
{
    /// <summary>
    /// The project settings by id; each name is also the end of its environment variable.
    /// </summary>
    public enum ProjectInfoSettings
    {
        EACLIBPATH = 1,
        EACOMPUSECAT,
        CATSECDBPATH,
        EAMISCCAT,
        CATALOG_DB_AVAILABLE_TYPE,
        CATALOG_DB_PATH
    }

    /// <summary>
    /// Values of the catalog use mode (EACOMPUSECAT).
    /// </summary>
    public enum ProjectSettings
    {
        CrossRef = 1
    }

    public class ProjectUtil
    {
        /// <summary>
        /// The same settings under other names.
        /// </summary>
        public enum ProjectSetting
        {
            LibraryFiles = ProjectInfoSettings.EACLIBPATH,
            AlternateDB = ProjectInfoSettings.EACOMPUSECAT,
            AlternateDBPath = ProjectInfoSettings.CATSECDBPATH,
            MiscCatMode = ProjectInfoSettings.EAMISCCAT
        }

        public enum CatalogDBAvailableType
        {
            CUSTOM_CATALOG_DB = 1
        }

        public const int SETTING_CATALOG_DB_AVAILABLE_TYPE = (int)ProjectInfoSettings.CATALOG_DB_AVAILABLE_TYPE;
        public const int SETTING_CATALOG_DB_PATH = (int)ProjectInfoSettings.CATALOG_DB_PATH;

        /// <summary>
        /// The full path of the active project file, empty when no project is active.
        /// </summary>
        public static string GetActiveProjectFileName()
        {
            return Environment.GetEnvironmentVariable("ACE_ACTIVE_PROJECT") ?? string.Empty;
        }

        /// <summary>
        /// False, and the value unchanged, when the setting is not set.
        /// </summary>
        public static bool GetProjectSetting(int id, ref string value)
        {
            string setting = Environment.GetEnvironmentVariable("ACE_PROJECT_" + Enum.GetName(typeof(ProjectInfoSettings), id));
            if (setting == null)
            {
                return false;
            }
            value = setting;
            return true;
        }

        /// <summary>
        /// False, and the value unchanged, when the setting is not set or not a number.
        /// </summary>
        public static bool GetProjectSetting(int id, ref int value)
        {
            string setting = null;
            int number;
            if (!GetProjectSetting(id, ref setting) || !int.TryParse(setting, out number))
            {
                return false;
            }
            value = number;
            return true;
        }

        public static bool GetProjectSetting(ProjectSetting setting, ref string value)
        {
            return GetProjectSetting((int)setting, ref value);
        }

        public static bool GetProjectSetting(ProjectSetting setting, ref int value)
        {
            return GetProjectSetting((int)setting, ref value);
        }
    }
}
