using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using Talbevia.Reports.Service;
using Talbevia.Reports.Util.ResourceManagement;
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.WinApi
{
    /// <summary>
    /// Keyboard hook on the thread that first registers a listener. Each listener maps to one key
    /// combined with optional Control, Shift or Alt flags.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class GlobalKeyboardHook : ManagedDisposableBase, IGlobalKeyboardHook
    {
        /// <summary>
        /// Hook type 2 is the per-thread keyboard hook. wParam carries the virtual-key code.
        /// </summary>
        private const int WH_KEYBOARD = 2;
        private const int HC_ACTION = 0;

        private delegate int LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "SetWindowsHookEx", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", EntryPoint = "UnhookWindowsHookEx", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr idHook);

        [DllImport("user32.dll", EntryPoint = "CallNextHookEx", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "GetKeyState")]
        private static extern short GetKeyState(int nVirtKey);

        private readonly object _lock = new object();
        private readonly Dictionary<IKeypressListener, Keys> _keypressListeners = new Dictionary<IKeypressListener, Keys>();

        private bool _wasKeyHookingEverStarted;
        private IntPtr _hookID = IntPtr.Zero;
        /// <summary>
        /// The delegate is held in a field so it is not garbage-collected while native code still
        /// calls it.
        /// </summary>
        private LowLevelKeyboardProc _hook;

        public GlobalKeyboardHook()
        {
            _hook = HookCallback;
        }

        public void RegisterListener(IKeypressListener listener, Keys key)
        {
            lock (_lock)
            {
                StartIfNeeded();
                // Registering the same listener twice throws from Add. The hook has already been
                // started at that point.
                _keypressListeners.Add(listener, key);
            }
        }

        public void UnregisterListener(IKeypressListener listener)
        {
            lock (_lock)
            {
                _keypressListeners.Remove(listener);
                // The hook is removed when the last listener leaves. The next registration
                // installs it again.
                if (_keypressListeners.Count == 0)
                    Stop();
            }
        }

        private void StartIfNeeded()
        {
            if (_wasKeyHookingEverStarted)
                return;

            // A zero module handle with the current thread id hooks only this thread, so this must
            // run on the thread whose keys are to be caught.
            _hookID = SetWindowsHookEx(WH_KEYBOARD, _hook, IntPtr.Zero, (uint) AppDomain.GetCurrentThreadId());
            _wasKeyHookingEverStarted = true;
        }

        private void Stop()
        {
            if (!_wasKeyHookingEverStarted)
                return;
            UnhookWindowsHookEx(_hookID);
            _hookID = IntPtr.Zero;
            _wasKeyHookingEverStarted = false;
        }

        private bool OnKeyPress(uint keys)
        {
            bool handledAnyEvent = false;
            foreach (var keypressListener in _keypressListeners)
            {
                // Modifiers the listener requires must be held down. Extra modifiers are not
                // rejected, so Ctrl+Shift+F also triggers a Ctrl+F listener.
                if (keypressListener.Value.HasFlag(Keys.Control) && !IsKeyDown(Keys.LControlKey) && !IsKeyDown(Keys.RControlKey))
                    continue;

                if (keypressListener.Value.HasFlag(Keys.Shift) && !IsKeyDown(Keys.LShiftKey) && !IsKeyDown(Keys.RShiftKey))
                    continue;

                if (keypressListener.Value.HasFlag(Keys.Alt) && !IsKeyDown(Keys.LMenu) && !IsKeyDown(Keys.RMenu))
                    continue;

                // Clears the Shift, Control and Alt bits (0x70000). For example, Control|F
                // (0x20046) becomes 0x46.
                uint receivedKeyCode = keys & 0xFFF8FFFF;
                Keys expectedKey = keypressListener.Value & (~Keys.Control & ~Keys.Alt & ~Keys.Shift);

                if (receivedKeyCode != (uint) expectedKey || !IsKeyDown(keypressListener.Value & (~Keys.Control & ~Keys.Alt & ~Keys.Shift)))
                    continue;

                // Every matching listener is called, not only the first.
                bool handled = keypressListener.Key.HandlePress();
                handledAnyEvent |= handled;
            }
            return handledAnyEvent;
        }

        private static bool IsKeyDown(Keys keys)
        {
            // The high bit of GetKeyState means the key is currently down.
            return (GetKeyState((int) keys) & 0x8000) == 0x8000;
        }

        private int HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // A negative code must be passed on without processing.
            if (nCode < 0)
                return (int) CallNextHookEx(_hookID, nCode, wParam, lParam);

            if (nCode != HC_ACTION || !OnKeyPress((uint) wParam))
                return (int) CallNextHookEx(_hookID, nCode, wParam, lParam);

            // A nonzero return swallows the keystroke, so Excel never receives it.
            return 1;
        }

        protected override void OnDispose()
        {
            _keypressListeners.Clear();
            Stop();
        }
    }
}
