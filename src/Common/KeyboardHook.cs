/*
 * Holds one instance, made on demand by GetInstance. Install registers a keyboard hook for the
 * calling thread only. Each hook callback raises KeyUp when a key is released and always passes
 * the message on. Unistall removes the hook. Wd.Start subscribes its handler and installs the
 * hook, so key releases on that thread reach the typing monitor.
 */
using System;
using System.Runtime.InteropServices;
using DorvaTra.UI.Commands;

namespace DorvaTra.Common
{
    /// <summary>
    /// A WH_KEYBOARD hook on the add-in's thread; raises KeyUp with the key of each released key.
    /// </summary>
    public sealed class KeyboardHook
    {
        private const int WH_KEYBOARD = 2;
        private const int HC_ACTION = 0;
        /// <summary>
        /// Bit 31 of the keyboard hook's lParam is the transition state, and it is set when the key
        /// is released.
        /// </summary>
        private const long KEY_UP_FLAG = 0x80000000;

        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        private static KeyboardHook instance;
        // Kept in a field so that the delegate handed to user32 is not collected.
        private readonly HookProc hookProc;
        private IntPtr hookId = IntPtr.Zero;

        public event EventHandler<EventArgs<VKeys>> KeyUp;

        private KeyboardHook()
        {
            hookProc = HookCallback;
        }

        public static KeyboardHook GetInstance()
        {
            // Created on first use; nothing here guards against two threads calling at once.
            return instance ?? (instance = new KeyboardHook());
        }

        public void Install()
        {
            // A second Install is ignored, so an instance never holds two hooks.
            if (hookId != IntPtr.Zero)
                return;
#pragma warning disable 618 // the hook needs the native thread id, which AppDomain gives
            // A zero module handle with a thread id limits the hook to that thread, so Install
            // must run on the thread whose key messages are wanted.
            hookId = SetWindowsHookEx(WH_KEYBOARD, hookProc, IntPtr.Zero, (uint)AppDomain.GetCurrentThreadId());
#pragma warning restore 618
        }

        public void Unistall()
        {
            if (hookId == IntPtr.Zero)
                return;
            UnhookWindowsHookEx(hookId);
            // Clearing the id lets a later Install hook again.
            hookId = IntPtr.Zero;
        }

        private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // Codes other than HC_ACTION are passed on untouched, and only releases raise KeyUp.
            if (nCode == HC_ACTION && (lParam.ToInt64() & KEY_UP_FLAG) != 0)
            {
                // wParam carries the virtual-key code. The cast succeeds even for keys that VKeys
                // does not list.
                KeyUp.Raise(this, (VKeys)wParam.ToInt32());
            }
            // Every message reaches the next hook, whether or not KeyUp was raised.
            return CallNextHookEx(hookId, nCode, wParam, lParam);
        }
    }
}
