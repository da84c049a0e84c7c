using System;
using System.Runtime.InteropServices;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Helpers for reading and rewriting a native window's style bits, such as removing the
    /// minimize and maximize boxes from a WPF window.
    /// </summary>
    internal static class Win32Interop
    {
        /// <summary>
        /// Index passed to Get/SetWindowLong to address the window style word.
        /// </summary>
        public const int GWL_STYLE = -16;
        public const uint WS_MAXIMIZEBOX = 0x00010000;
        public const uint WS_MINIMIZEBOX = 0x00020000;

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hwnd, int index, int value);
        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hwnd, int index);

        /// <summary>
        /// Clears the two box bits and keeps every other style flag. Without a native handle yet
        /// there is nothing to change.
        /// </summary>
        public static void HideMinimizeAndMaximizeButtons(this System.Windows.Window window)
        {
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;
            if (hwnd == IntPtr.Zero)
            {
                return;
            }
            int style = GetWindowLong(hwnd, GWL_STYLE);
            SetWindowLong(hwnd, GWL_STYLE, (int)(style & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX));
        }
    }
}
