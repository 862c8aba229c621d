/*
 * Read-only boolean Value reporting whether background processing is currently enabled.
 */
namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    public interface IIsBackgroundProcessingEnabled
    {
        bool Value { get; }
    }
}
