namespace Talbevia.Reports.ExcelInterop.Concurrency;

public interface IImmediateAwaiter : IAwaiter
{
}
