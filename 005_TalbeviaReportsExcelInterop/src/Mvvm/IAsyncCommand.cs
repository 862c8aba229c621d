namespace Talbevia.Reports.ExcelInterop.Mvvm;

/// <summary>
/// Awaitable command whose parameter is a plain <see cref="object"/>.
/// </summary>
public interface IAsyncCommand : IAsyncCommand<object>
{
}
