/*
 * Calculation scope whose disposal does nothing, for callers that need an
 * ISynchronousFunctionCalculationScope.
 */
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop;

namespace Talbevia.NX.Stubs;

internal sealed class StubSynchronousFunctionCalculationScope : ManagedDisposableBase, ISynchronousFunctionCalculationScope
{
    protected override void OnDispose() { }
}
