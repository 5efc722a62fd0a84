/*
 * Declares the Win32 functions and constants needed to register and remove system-wide hot keys
 * and to create and delete global atoms, for use elsewhere in the program through platform invoke.
 */
using System;

namespace MiveRia
{
    public static class NativeMethods
    {
        //Registers a hot key with Windows.
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "RegisterHotKey", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        internal static extern bool RegisterHotKey(IntPtr hwnd, int id, int fsModifiers, int vk);
        //Unregisters the hot key with Windows.
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "UnregisterHotKey", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        internal static extern bool UnregisterHotKey(IntPtr hWnd, int id);
        /// <summary>
        /// SetLastError lets callers read the Win32 error code through Marshal.GetLastWin32Error
        /// after a failed call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "GlobalAddAtom", SetLastError = true)]
        internal static extern short GlobalAddAtom(string lpString);
        [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "GlobalDeleteAtom", SetLastError = true)]
        internal static extern short GlobalDeleteAtom(short nAtom);
        //Modifier key codes
        [Flags]
        internal enum ModifierKeys
        {
            /// <summary>
            /// These are flag values that combine with bitwise OR, for example MOD_ALT |
            /// MOD_CONTROL gives 0x0003, and the result is passed as fsModifiers to RegisterHotKey.
            /// </summary>
            MOD_ALT = 0x0001, 
            MOD_CONTROL = 0x0002, 
            MOD_SHIFT = 0x0004, 
            MOD_WIN = 0x0008
        }
        //Hotkey message.
        internal const int WM_HOTKEY = 786;
    }
}
