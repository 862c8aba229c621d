/*
 * Two options for YieldAsync when VBA is active: continue immediately without switching, or wait
 * until VBA finishes.
 */
namespace Talbevia.Reports.ExcelInterop.Concurrency;

public enum SwitchToMacroContextVbaBehavior
{
    DoNotSwitchAndContinueImmediatelyWhenVbaActive,

    WaitUntilVbaFinishes
}
