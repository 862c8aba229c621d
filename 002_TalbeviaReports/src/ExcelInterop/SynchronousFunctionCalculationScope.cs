using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.Functions.Common;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// Functions calculate synchronously while the scope lives, so a recalculation started inside
    /// it ends with final values; the former setting comes back on dispose.
    /// </summary>
    public class SynchronousFunctionCalculationScope : ManagedDisposableBase, ISynchronousFunctionCalculationScope
    {
        private readonly IFunctionRunner _functionRunner;
        private readonly bool _wereAsyncCalculationsEnabled;

        public SynchronousFunctionCalculationScope(IFunctionRunner functionRunner)
        {
            _functionRunner = functionRunner;
            _wereAsyncCalculationsEnabled = _functionRunner.AreAsyncCalculationsEnabled;
            _functionRunner.AreAsyncCalculationsEnabled = false;
        }

        protected override void OnDispose()
        {
            _functionRunner.AreAsyncCalculationsEnabled = _wereAsyncCalculationsEnabled;
        }
    }
}
