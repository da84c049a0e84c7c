/*
 * Checks a WPF input value against a set of forbidden characters held in Invalid as a
 * 'Z'-separated string. Validate splits that string, joins the pieces into one character set, and
 * fails the value if it contains any of them, listing the pieces separated by spaces.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Electrical.SharedControl
{
    class AceValidationRule : ValidationRule
    {
        private string _invalidChar;
        public string Invalid
        {
            get
            {
                return this._invalidChar;
            }
            set
            {
                this._invalidChar = value;
            }
        }
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string sValue = "";
            // Example: Invalid "<Z>" splits to {"<", ">"}, so the value "a>b" fails with "Field
            // cannot contain: < >".
            string[] invalidCharZ = _invalidChar.Split('Z');
            try
            {
                // A null value throws on Length and a non-string value throws on the cast, and
                // both are caught and reported as invalid. An empty string leaves sValue empty and
                // passes.
                if (((String)value).Length > 0)
                    sValue = (String)value;
            }
            catch (Exception e)
            {
                return new ValidationResult(false, "Illegal characters or " + e.Message);
            }
            if ((sValue.IndexOfAny(String.Join("", invalidCharZ).ToCharArray())) >= 0)
            {
                return new ValidationResult(false, "Field cannot contain: " + String.Join(" ", invalidCharZ));
            }
            else
            {
                return new ValidationResult(true, null);
            }
        }
    }
}
