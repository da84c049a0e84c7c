/*
 * Holds the COM identity strings that the attributes on the watcher class and its two interfaces
 * refer to, so each keeps a fixed registration.
 */
namespace FenveBex
{
    static class FenveBexGuid
    {
        public const string GUID_ICalsaLor = "FCC10445-5168-4FDB-A5F6-30E98316B321";
        public const string GUID_CalsaLor = "3D4C0140-B86B-4D67-A7C8-55ECB5E193E3";
        public const string PROGID_CalsaLor = "FenveBex.CalsaLor.19";
        public const string GUID_IMonitorEvents = "9DD80F8D-3C65-48BC-AC19-24819277A24F";
        public const string VER_MonitorAssembly = "19.0.1.1";
    };
}
