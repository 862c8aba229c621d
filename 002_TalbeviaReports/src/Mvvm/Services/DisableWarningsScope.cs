using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;

namespace Talbevia.Reports.Mvvm.Services
{
    /// <summary>
    /// Sets the shared flag of <see cref="IDisableWarningsContext"/> while the scope lives.
    /// </summary>
    public class DisableWarningsScope : ManagedDisposableBase, IDisableWarningsScope
    {
        private readonly IDisableWarningsContext _disableWarningsContext;
        private readonly bool _hasDisabledWarnings;

        public DisableWarningsScope(IDisableWarningsContext disableWarningsContext)
        {
            _disableWarningsContext = disableWarningsContext;
            // Only the scope that switched the flag on switches it off again, so an inner scope
            // leaves warnings disabled until the outer one is disposed.
            _hasDisabledWarnings = _disableWarningsContext.AreWarningsDisabled.TrySetFalseToTrue();
        }

        protected override void OnDispose()
        {
            if (_hasDisabledWarnings)
            {
                _disableWarningsContext.AreWarningsDisabled.TrySetTrueToFalse();
            }
        }
    }
}
