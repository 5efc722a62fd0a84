using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MiveRia {
    internal class GlobalHotKey:IDisposable {
        [DllImport("user32.dll", EntryPoint = "RegisterHotKey", SetLastError = true)]
        internal static extern bool RegisterHotKey(IntPtr hwnd, int id, int fsModifiers, int vk);

        private String AtomName = "";
        public short HotKeyID;
        IntPtr Handle;

        public void RegisterHotKey(IntPtr Handle) {
            this.Handle = Handle;
            // The thread id is formatted as eight hex digits, so thread 10 yields "0000000A"
            // followed by the type's full name.
            AtomName = System.Threading.Thread.CurrentThread.ManagedThreadId.ToString("X8") + GetType().FullName;
            HotKeyID = NativeMethods.GlobalAddAtom(AtomName);
            // The hotkey is Alt+I.
            RegisterHotKey(Handle, HotKeyID, (int)NativeMethods.ModifierKeys.MOD_ALT, (int)Keys.I);
        }

        public void Dispose() {
            NativeMethods.UnregisterHotKey(Handle, HotKeyID);
            NativeMethods.GlobalDeleteAtom(HotKeyID);
        }
    }
}
