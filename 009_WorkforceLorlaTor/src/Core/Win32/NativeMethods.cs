/*
 * Brings an existing window to the front through user32 calls. RestoreWindow first minimizes and
 * then restores the handle before giving it focus, so the window is shown again whether or not it
 * was minimized.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.Win32;

namespace Workforce.LorlaTor.Core.Win32
{
   public static class NativeMethods
   {
       /// <summary>
       /// Enum ShowWindowCommands
       /// </summary>
       const int WS_SHOWNORMAL = 1;
       const int SW_SHOWMAXIMIZED = 3;
       const int SW_MINIMIZE = 6;
       const int SW_RESTORE = 9; // restores a window that has been minimized or maximized.

       [DllImport("user32.dll")]
       static extern bool SetForegroundWindow(IntPtr hWnd);

       [DllImport("User32.dll")]
       static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
       public static void RestoreWindow(IntPtr hWnd)
       {
           // ShowWindowAsync posts each command to the window's own thread without waiting, so a
           // hung owner cannot block this call.
           ShowWindowAsync(hWnd, SW_MINIMIZE);
           ShowWindowAsync(hWnd, SW_RESTORE);
           SetForegroundWindow(hWnd);
       }
   }
}
