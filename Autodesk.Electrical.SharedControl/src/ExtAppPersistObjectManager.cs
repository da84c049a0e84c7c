/*
 * Reads and writes typed values for an external application through the shared configuration
 * manager, keyed by the application's CLSID string and then by object id.
 */
namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Simple generic getter/setter for external application persistent objects.
    /// </summary>
    public static class ExtAppPersistObjectManager
    {
        public static T GetPersistObject<T>(string appCLSID, string objId)
        {
            // If the stored entry is not an ExtAppConfiguration, this returns default(T).
            if (ConfigUtil.ConfigurationManager.Instance[appCLSID] is not ExtAppConfiguration extAppConfig)
                return default(T);
            return extAppConfig.GetValue<T>(objId);
        }

        public static bool SetPersistObject<T>(string appCLSID, string objId, T obj)
        {
            // An empty key or a null object is rejected without touching the configuration.
            if (string.IsNullOrEmpty(appCLSID) || string.IsNullOrEmpty(objId) || obj == null)
                return false;

            if (ConfigUtil.ConfigurationManager.Instance[appCLSID] is not ExtAppConfiguration extAppConfig)
                 extAppConfig = new ExtAppConfiguration();

            extAppConfig.SetValue(objId, obj);
            // Writing the entry back stores a newly created configuration under the CLSID.
            ConfigUtil.ConfigurationManager.Instance[appCLSID] = extAppConfig;

            return true;
        }
    }
}
