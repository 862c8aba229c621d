/*
 * Turns F2 presses caught by the global keyboard hook into the insert-best-match event and reports
 * back whether any handler consumed the press. It registers with the hook in its constructor and
 * unregisters in OnDispose.
 */
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop.IntelliSense
{
    using System;
    using Talbevia.Reports.Util.ResourceManagement;
    using Talbevia.Reports.WinApi;
    using System.Windows.Forms;

    public class InsertBestMatchKeyCombinationPressedEventSource : ManagedDisposableBase, IInsertBestMatchKeyCombinationPressedEventSource, IKeypressListener
    {
        private readonly IGlobalKeyboardHook _globalKeyboardHook;

        public InsertBestMatchKeyCombinationPressedEventSource(IGlobalKeyboardHook globalKeyboardHook)
        {
            _globalKeyboardHook = globalKeyboardHook;
            _globalKeyboardHook.RegisterListener(this, Keys.F2);
        }

        public event EventHandler<IHandledEventArgs> OnInsertBestMatchKeyCombinationPressed;

        public bool HandlePress()
        {
            // A fresh args object per press keeps one press's handled flag from leaking into the
            // next.
            var args = new HandledEventArgs();

            OnInsertBestMatchKeyCombinationPressed?.Invoke(this, args);

            // With no subscribers, or none calling OnHandled, this is false.
            return args.IsHandled;
        }

        protected override void OnDispose()
        {
            _globalKeyboardHook.UnregisterListener(this);
        }
    }
}
