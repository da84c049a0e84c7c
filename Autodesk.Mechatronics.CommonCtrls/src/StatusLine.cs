using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;
using Autodesk.Mechatronics.CommonCtrls.Resources;
using System.Windows.Controls;

namespace Autodesk.Mechatronics.CommonCtrls
{
    // An internal converter, which takes multiple bindings and generates correct icons or message to display for status line
    internal class StatusMessageConverter : IMultiValueConverter
    {
        /// <summary>
        /// The converter takes 2 values:
        /// If parameter is "StatusIcon" 
        ///   a. target type is Visibility, specify whether current icon(if any) should be shown or not
        ///   b. target type is ImageSource, URI for the image to show on status line
        /// else if parameter is "StatusMessage"
        ///   d. target type is string, frendly status message for current status line
        /// </summary>
        public object Convert(object[] values, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            // Dispatch is on the parameter string and on the target type's simple Name, so
            // "Visibility", "ImageSource" and "String" match by name alone. Any unmatched
            // combination, wrong value count or non-status first value falls through to null.
            string paramString = parameter as string;
            if (!String.IsNullOrEmpty(paramString))
            {
                if (paramString == "StatusIcon")
                {
                    if (type.Name == "Visibility")
                    {
                        // Both icon paths require exactly one bound value, while the message path
                        // requires exactly two.
                        if (values.Length == 1 && values[0] is BrowserStatus)
                        {
                            // parameter: current status line status
                            return ConvertToIconVisibility((BrowserStatus)values[0]);
                        }
                    }
                    else if (type.Name == "ImageSource")
                    {
                        if (values.Length == 1 && values[0] is BrowserStatus)
                        {
                            // parameter: current status line status
                            return ConvertToIconSource((BrowserStatus)values[0]);
                        }
                    }
                }
                else if (paramString == "StatusMessage")
                {
                    if (type.Name == "String")
                    {
                        if (values.Length == 2)
                        {
                            // parameter1: current status line status
                            // parameter2: last sync call timestamp
                            if (values[0] is BrowserStatus)
                            {
                                // values[1] goes through "as string", so a timestamp bound as any
                                // other type arrives as null and only the prefix is shown.
                                return ConvertToMessageText((BrowserStatus)values[0], values[1] as string);
                            }
                        }
                    }
                }
            }

            return null;
        }

        public object[] ConvertBack(object o, Type[] types, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This must list the same visible states as ConvertToIconSource, so that a visible icon
        /// always has an image to show.
        /// </summary>
        private Visibility ConvertToIconVisibility(BrowserStatus curStatus)
        {
            // Collapsed rather than Hidden, so the icon takes no room in the status line when no
            // icon applies.
            Visibility retVal = Visibility.Collapsed;

            switch (curStatus)
            {
                // allowed icon states are limited currently           
                case BrowserStatus.LinkFileReadError:
                    {
                        // show link file problem icon
                        retVal = Visibility.Visible;
                        break;
                    }

                // all other possible states, just hide the icon
                case BrowserStatus.Online:
                case BrowserStatus.LoadingData:
                case BrowserStatus.SyncingData:
                default:
                    {
                        // don't show icon
                        break;
                    }
            }

            return retVal;
        }

        /// <summary>
        /// Returns null for every state except LinkFileReadError, and pairs with
        /// ConvertToIconVisibility.
        /// </summary>
        private ImageSource ConvertToIconSource(BrowserStatus curStatus)
        {
            ImageSource retVal = null;

            switch (curStatus)
            {
                // allowed icon states are limited currently           
                case BrowserStatus.LinkFileReadError:
                    {
                        // return link file problem icon
                        retVal = Util.LinkErrorImageSource;
                        break;
                    }

                // all other possible states, just hide the icon
                case BrowserStatus.Online:
                case BrowserStatus.LoadingData:
                case BrowserStatus.SyncingData:
                default:
                    {
                        // don't show icon
                        break;
                    }
            }

            return retVal;
        }

        private string ConvertToMessageText(BrowserStatus curStatus, string dtStr)
        {
            // States without a message give an empty string, not null.
            string retVal = string.Empty;

            switch (curStatus)
            {
                // status message for the supported states
                case BrowserStatus.Online:
                    {
                        // return "last save call status, success succeeded at : '06/05/2014 2:08:00'
                        retVal = GetTimeStamp(dtStr);
                        break;
                    }
                case BrowserStatus.LinkFileReadError:
                    {
                        retVal = StringResource.StatusMsgLinkFileError;
                        break;
                    }
                case BrowserStatus.LoadingData:
                    {
                        retVal = StringResource.StatusMsgLoadingData;
                        break;
                    }
                case BrowserStatus.SyncingData:
                    {
                        retVal = StringResource.StatusMsgSyncingData;
                        break;
                    }

                // all other possible states
                default:
                    {
                        // no status message for all the other states
                        break;
                    }
            }

            return retVal;
        }

        /// <summary>
        /// With no timestamp the prefix is returned alone. Otherwise one space joins them, so
        /// prefix P and timestamp T give "P T".
        /// </summary>
        private string GetTimeStamp(string dtStr)
        {
            string retVal = StringResource.StatusMsgTimeStampPrefix;

            if (!string.IsNullOrEmpty(dtStr))
            {
                retVal += " ";
                retVal += dtStr;
            }

            return retVal;
        }
    }

    /// <summary>
    /// This is a converter which takes a textblock and double value as bindings, converts them to the respective 
    /// calculates the width of the text in the textblock using the font info from the textblock and 
    /// returns whether that textwidth is greater than the passed double in the second parameter.
    /// If the textwidth is greater, then we can infer that not all of its text is visible, hence return true
    /// If the textwidth is less than or equal, we can infer that all the text is visisble, hence return false
    /// 
    /// Uses:
    /// In Wire Connections and Components list View - It helps in converting the bindings to decide the 
    /// visibility of the column header tooltip, so that tooltip is displayed only for truncated column headers
    /// </summary>
    public class TextWidthsToIsTruncatedBooleanConverter : IMultiValueConverter
    {
        /// <summary>
        /// Exactly three bound values are required. Any other count, a null text block or empty
        /// text reports "not truncated".
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length != 3)
                return false;

            TextBlock textBlock = (TextBlock)(values[0]);
            if ((null == textBlock) || (string.IsNullOrEmpty(textBlock.Text)))
                return false;

            Typeface typeFace = new Typeface(
                textBlock.FontFamily, textBlock.FontStyle,
                textBlock.FontWeight, textBlock.FontStretch);

            // The width is measured with the block's own family, style, weight, stretch and size
            // as they are at the time of conversion.
            FormattedText formattedText = new FormattedText(
                textBlock.Text, culture, textBlock.FlowDirection,
                typeFace, textBlock.FontSize, textBlock.Foreground,
                1);

            double textWidth = formattedText.Width;
            // values[1] must be a boxed double; a boxed int will not unbox to double here.
            double maxWidthAllowed = (double)values[1];
            // The test is strictly greater, so text exactly as wide as the limit counts as fully
            // shown: 120.0 against 120.0 gives false, 120.5 gives true. Only the text itself is
            // measured, so the limit must exclude any padding.
            if (textWidth > maxWidthAllowed)
            {
                return true;
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
