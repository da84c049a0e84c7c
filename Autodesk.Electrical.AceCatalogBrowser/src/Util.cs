/*
 * Small static helpers: splitting a semicolon-separated path list, building a command-name prefix
 * predicate, and reporting a selected catalog item as a waypoint when CipUtils is operational.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.Electrical.AceCatalogBrowser
{
    static class Util
    {

        /// <summary>
        /// Returns null, not an empty collection, when input is null or empty or every segment is
        /// empty, e.g. "a;;b" gives [a, b] and ";" gives null.
        /// </summary>
        public static Collection<string> ParseLibPaths(string libPaths)
        {
            Collection<string> libPathList = null;
            if (libPaths != null && libPaths.Length > 0)
            {
                string[] paths = libPaths.Split(';');

                foreach (string s in paths)
                {
                    if (s.Length > 0)
                    {
                        if (libPathList == null)
                        {
                            libPathList = new Collection<string>();
                        }

                        libPathList.Add(s);
                    }
                }
            }
            return libPathList;
        }

        /// <summary>
        /// The predicate matches only when cmdName starts with '#' and has more characters, and the
        /// text after '#' starts with the candidate: for "#ABC", "AB" matches but "ABD" and any
        /// name for "ABC" do not.
        /// </summary>
        public static Predicate<string> ByCommandName(string cmdName)
        {
            return (name) =>
            {
                string trimName = null;
                if (cmdName.Length > 1 && cmdName[0] == '#')
                    trimName = cmdName.Substring(1);

                return (trimName != null) && trimName.StartsWith(name);
            };
        }

        public static void sendCatalogContentWaypoint(string catalogNum, string mfg)
        {
            if (Autodesk.AutoCAD.Internal.CipUtils.Instance().IsOperational())
            {
                Dictionary<string, string> attributes = new Dictionary<string, string>();
                attributes.Add("A_ACE_CatalogNumber", catalogNum);
                attributes.Add("A_ACE_Manufacturer", mfg);
                Autodesk.AutoCAD.Internal.CipUtils.Instance().WaypointReachedWithAttributes("W_ACE_CatalogBrowserContentSelected", "", attributes);
            }
        }

    }
}
