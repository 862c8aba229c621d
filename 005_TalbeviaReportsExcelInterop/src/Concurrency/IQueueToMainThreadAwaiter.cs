namespace Talbevia.Reports.ExcelInterop.Concurrency;

public interface IQueueToMainThreadAwaiter : IAwaiter
{
}
