/*
 * Both YieldAsync overloads return an IAwaiter; one takes a SwitchToMacroContextVbaBehavior that
 * chooses how active VBA is handled.
 */
namespace Talbevia.Reports.ExcelInterop.Concurrency;

public interface ISwitchToMacroContext
{
    IAwaiter YieldAsync(SwitchToMacroContextVbaBehavior switchToMacroContextVbaBehavior);

    IAwaiter YieldAsync();
}
