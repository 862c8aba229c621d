namespace Talbevia.Reports.ExcelInterop.Concurrency;

public interface IQueueToMacroContextAwaiter : IAwaiter
{
}
