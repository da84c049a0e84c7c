// Stand-in for the electrical product's native core: its cached LISP globals, product icon and
// language. A global comes from the environment variable of the same name.
using System;
using System.Drawing;
using System.Globalization;

namespace AceMgdUtils
{
    public class General
    {
        /// <summary>
        /// The value of a LISP global such as GBL_wd_usr, empty when it is not set.
        /// </summary>
        public static string GetCachedGblValue(string name)
        {
            return Environment.GetEnvironmentVariable(name) ?? string.Empty;
        }

        public static Icon GetProductIcon(int width, int height)
        {
            return new Icon(SystemIcons.Application, width, height);
        }

        /// <summary>
        /// The language of the user interface, e.g. "en-US".
        /// </summary>
        public static string GetCurrentLanguage()
        {
            return CultureInfo.CurrentUICulture.Name;
        }
    }
}
