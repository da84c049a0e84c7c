// Stand-in for the usage-analytics service (UIFramework.DAP): it is never available, and what is
// sent to it goes nowhere.
using System;

namespace Autodesk.Mechatronics.UIFramework.DAP
{
    public class DataAnalyticsArgs : EventArgs
    {
        public DataAnalyticsArgs(string eventName)
        {
        }

        public DataAnalyticsArgs(string eventName, string attribute, object value)
        {
        }

        public void AppendAttibuteValuePair(string attribute, object value)
        {
        }
    }

    public static class EventDataAnalytics
    {
        public static bool IsAvailable()
        {
            return false;
        }

        public static void Send(object sender, DataAnalyticsArgs args)
        {
        }
    }
}
