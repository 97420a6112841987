/*
 * Declares user32 entry points for global hotkeys, the clipboard, window messages and window
 * device contexts.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DoasCore.Utils.Win32.Native
{
	public class User32
    {
        /// <summary>
        /// SetLastError lets a caller read the Win32 error with Marshal.GetLastWin32Error when
        /// registration returns false.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, KeyModifiers fsModifiers, Keys vk);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        /// <summary>
        /// The values are bit flags for RegisterHotKey and can be combined, e.g. Control | Shift
        /// gives 6.
        /// </summary>
        [Flags]
        public enum KeyModifiers
        {
            None = 0,
            Alt = 1,
            Control = 2,
            Shift = 4,
            Windows = 8
        }

        /// <summary>
        /// Use these in order: open, empty, set data, close, so other programs can reach the
        /// clipboard again.
        /// </summary>
        [DllImport("User32")]
        public static extern bool OpenClipboard(IntPtr hWndNewOwner);
        [DllImport("User32")]
        public static extern bool EmptyClipboard();
        [DllImport("User32")]
        public static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);
        [DllImport("User32")]
        public static extern bool CloseClipboard();

        [DllImport("User32.DLL")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, UIntPtr wParam, IntPtr lParam);
        /// <summary>
        /// Each DC from GetDC goes back through ReleaseDC with the same window handle.
        /// </summary>
        [DllImport("User32.DLL")]
        public static extern IntPtr GetDC(IntPtr hWnd);
        [DllImport("User32.DLL")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
    }
}
