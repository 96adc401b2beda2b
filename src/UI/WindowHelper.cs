/*
 * Bare user32 imports for reading and setting a window's long values, such as its style bits.
 */
using System;
using System.Runtime.InteropServices;

namespace DorvaTra.UI
{
    public static class WindowHelper
    {
        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    }
}
