using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Autodesk.Electrical.SharedControl.Resources;
using System.Linq.Expressions;
using System.Xml.XPath;


namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// SQL Server connection status
    /// </summary>
    public enum SQLConnectionStatus
    {
        /// <summary>
        /// Explicit values keep the numeric codes stable if they are stored or compared as
        /// integers.
        /// </summary>
        Disconnected = 0,
        Connecting = 1,
        Connected = 2
    }

    /// <summary>
    /// SQL Server Authentication mode
    /// </summary>
    public enum SQLServerAuthMode
    {
        /// <summary>
        /// Zero, so a default-initialized value selects Windows authentication.
        /// </summary>
        WindowsAuth = 0,
        SqlServerAuth = 1,

    }
}
