namespace Talbevia.Reports.ExcelInterop.Concurrency;

public interface IBackgroundThreadAwaiter : IAwaiter
{
}
