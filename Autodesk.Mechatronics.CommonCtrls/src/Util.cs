using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Autodesk.Mechatronics.Core;
using SharedUtil = Autodesk.Electrical.SharedControl.Util;

namespace Autodesk.Mechatronics.CommonCtrls
{
    internal static class Util
    {
        #region Markers

        public const string UndefinedMarker = "??";
        public const string LocalCompsMarker = "Local only";
        public const string UnlinkedCompsMarker = "Peer only";

        #endregion

        #region Running mode

        /// <summary>
        /// True when the browser runs inside the electrical product, false inside the mechanical
        /// CAD peer.
        /// </summary>
        public static bool IsAceRunning
        {
            get { return ApplicationMgr.Instance.IsAceHost; }
        }

        /// <summary>
        /// True when the electrical product runs a project that is not linked with a peer project.
        /// </summary>
        public static bool IsAceRunningInLocalMode
        {
            get
            {
                Core.Application app = ApplicationMgr.Instance.ActiveApplication;
                return IsAceRunning && (app == null || !app.IsLinked);
            }
        }

        #endregion

        #region State images

        // Built on each read: the tree items and the filter rows each take their own copy.
        public static ImageSource LocalCompImageSource { get { return LoadImage("LocalComp.png"); } }
        public static ImageSource PeerCompImageSource { get { return LoadImage("PeerComp.png"); } }
        public static ImageSource LinkedCompImageSource { get { return LoadImage("LinkedComp.png"); } }
        public static ImageSource ModifiedCompImageSource { get { return LoadImage("ModifiedComp.png"); } }
        public static ImageSource LocalCableImageSource { get { return LoadImage("LocalCable.png"); } }
        public static ImageSource PeerCableImageSource { get { return LoadImage("PeerCable.png"); } }
        public static ImageSource LinkedCableImageSource { get { return LoadImage("LinkedCable.png"); } }
        public static ImageSource ModifiedCableImageSource { get { return LoadImage("ModifiedCable.png"); } }
        public static ImageSource LocalPinImageSource { get { return LoadImage("LocalPin.png"); } }
        public static ImageSource PeerPinImageSource { get { return LoadImage("PeerPin.png"); } }
        public static ImageSource LinkErrorImageSource { get { return LoadImage("LinkError.png"); } }

        private static ImageSource LoadImage(string name)
        {
            BitmapImage image = new BitmapImage(new Uri("pack://application:,,,/Autodesk.Mechatronics.CommonCtrls;component/src/Resources/Images/" + name));
            image.Freeze();
            return image;
        }

        #endregion

        #region WPF helpers, shared with the catalog browser

        public static T FindVisualParent<T>(DependencyObject obj) where T : DependencyObject
        {
            return SharedUtil.FindVisualParent<T>(obj);
        }

        public static Point? PointToDesktop(Visual visual, Point point)
        {
            return SharedUtil.PointToDesktop(visual, point);
        }

        public static void CalculateWindowInScreenPosition(Window wnd)
        {
            SharedUtil.CalculateWindowInScreenPosition(wnd);
        }

        public static ICollection<T> DeepCopy<T>(ICollection<T> sourceCollection) where T : ICloneable
        {
            return SharedUtil.DeepCopy<T>(sourceCollection);
        }

        #endregion

        #region Design helpers

        /// <summary>
        /// The distinct level numbers of the terminal in level order, e.g. "1,2".
        /// </summary>
        public static string FormatTerminalNumbers(Terminal term)
        {
            List<string> numbers = new List<string>();
            for (uint i = 0; i < term.NumOfLevels; i++)
            {
                string number = AcTextBlock.ConvertToWellFormedAcText(term.get_LevelAt(i).Number);
                if (!string.IsNullOrEmpty(number) && !numbers.Contains(number))
                {
                    numbers.Add(number);
                }
            }
            return string.Join(",", numbers);
        }

        /// <summary>
        /// True when the element is linked and its local component differs from the peer one. An
        /// element that cannot be opened counts as not modified.
        /// </summary>
        public static bool IsLinkModified(CompositeElementId elementId)
        {
            if (!elementId.IsLinked)
            {
                return false;
            }

            try
            {
                ComponentAccessor<Component> accessor = new ComponentAccessor<Component>();
                accessor.Open(elementId);
                return accessor.LocalComponent != null && accessor.PeerComponent != null &&
                       !accessor.LocalComponent.IsMatchingWithPeer();
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Compares the local pin or terminal level at index with the peer one at peerIndex: pins
        /// by name and address, levels by number and label, ignoring case.
        /// </summary>
        public static bool IsSubElementLinkModified(CompositeElementId elementId, Type subType, uint index, uint peerIndex)
        {
            try
            {
                ComponentAccessor<Component> accessor = new ComponentAccessor<Component>();
                accessor.Open(elementId);
                if (subType == typeof(TerminalLevel))
                {
                    TerminalLevel local = ((Terminal)accessor.LocalComponent).get_LevelAt(index);
                    TerminalLevel peer = ((Terminal)accessor.PeerComponent).get_LevelAt(peerIndex);
                    return !SameText(local.Number, peer.Number) || !SameText(local.Label, peer.Label);
                }

                ComponentPin localPin = accessor.LocalComponent.get_PinAt(index);
                ComponentPin peerPin = accessor.PeerComponent.get_PinAt(peerIndex);
                return !SameText(localPin.Name, peerPin.Name) || !SameText(localPin.Address, peerPin.Address);
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// The engine keeps times as UTC ticks; they are shown in local time.
        /// </summary>
        public static DateTime Ticks2DateTime(long ticks)
        {
            return new DateTime(ticks, DateTimeKind.Utc).ToLocalTime();
        }

        private static bool SameText(string x, string y)
        {
            return string.Equals(x ?? string.Empty, y ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
