/*
 * Read-only flag telling whether code started from VBA is running anywhere.
 */
namespace Talbevia.Reports.ExcelInterop.Concurrency;

public interface IIsVbaExecutionContext
{
    bool IsVbaOriginatedTalbeviaCodeRunningSomewhere { get; }
}
