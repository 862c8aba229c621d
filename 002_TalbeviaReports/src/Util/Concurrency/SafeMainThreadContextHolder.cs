namespace Talbevia.Reports.Util.Concurrency
{
    /// <summary>
    /// Holds the flag that ISetIsSafeMainThreadContext sets and IIsSafeMainThreadContext reads; one
    /// instance must back both so that a value set is the value read.
    /// </summary>
    public class SafeMainThreadContextHolder : ISetIsSafeMainThreadContext, IIsSafeMainThreadContext
    {
        private volatile bool _isSafe;

        public bool Value => _isSafe;

        public void Set(bool isSafe)
        {
            _isSafe = isSafe;
        }
    }
}
