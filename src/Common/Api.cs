using System;
using System.Runtime.InteropServices;

namespace Evvonex.Common
{
    /// <summary>
    /// Calls into the Windows API; where user32 is missing, as under Mono, the calls throw.
    /// </summary>
    public static class Api
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
    }
}
