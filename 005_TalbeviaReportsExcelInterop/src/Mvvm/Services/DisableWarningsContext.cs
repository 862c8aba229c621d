using System.Diagnostics.CodeAnalysis;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop.Mvvm.Services
{
	/// <summary>
	///		Implementation of <see cref="IDisableWarningsContext"/>.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class DisableWarningsContext : IDisableWarningsContext
	{
		/// <summary>
		///     Initializes a new instance of the <see cref="DisableWarningsContext" /> class.
		/// </summary>
		public DisableWarningsContext(
			IAtomicBool areWarningsDisabled)
		{
			// The atomic flag is passed in rather than created here, so every holder of the same
			// instance sees the same disabled state.
			AreWarningsDisabled = areWarningsDisabled;
		}

		/// <inheritdoc />
		public IAtomicBool AreWarningsDisabled { get; private set; }
	}
}
