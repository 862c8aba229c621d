/*
 * Read-only flag that tells whether code is currently running in a VBA execution context.
 */
namespace Talbevia.Reports.Util.Concurrency
{
    public interface IIsVbaExecutionContext
    {
        bool IsVba { get; }
    }
}
