using System.Diagnostics.CodeAnalysis;
namespace Talbevia.Reports.ExcelInterop.Concurrency
{
	/// <inheritdoc />
	[ExcludeFromCodeCoverage]
	public class IsVbaExecutionContext : IIsVbaExecutionContext
	{
		/// <inheritdoc />
		public bool IsVbaOriginatedTalbeviaCodeRunningSomewhere => VbaExecutionScope.IsVba;
	}
}
