/*
 * Read-only flag that tells whether background processing is currently enabled.
 */
namespace Talbevia.Reports.Util.Concurrency
{
    public interface IIsBackgroundProcessingEnabled
    {
        bool Value { get; }
    }
}
