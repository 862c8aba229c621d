/*
 * Carries a flag that handlers set to claim a key press.
 */
namespace Talbevia.Reports.ExcelInterop.IntelliSense
{
    public class HandledEventArgs : IHandledEventArgs
    {
        public bool OnHandled() => IsHandled = true;

        public bool IsHandled { get; private set; }
    }
}
