/*
 * Maps a COMException to a specific exception type by its HRESULT, so callers can catch the
 * bad-index and name-not-found cases by type; any other code returns the original exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Talbevia.Reports.Core.ErrorHandling;


namespace Talbevia.Reports.ExcelInterop
{
	/// <summary>
	/// https://docs.microsoft.com/en-us/office/troubleshoot/excel/no-macros-in-macro-list-skip-to-code
	/// https://docs.microsoft.com/en-us/previous-versions/windows/desktop/macros/dispid-warning-353-description
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class SpecializeComException : ISpecializeComException
	{
		private const uint _nameNotFoundErrorCode = 0x800A03EC;
		private const uint _badIndexErrorCode = 0x8002000B;

		public Exception Specialize(COMException exception)
		{
			// HResult is a signed int, so it is cast to uint to match the unsigned constants.
			switch ((uint)exception.HResult)
			{
				case _badIndexErrorCode:
					return new BadIndexComException();
				case _nameNotFoundErrorCode:
					return new NameNotFoundComException();
				default:
					return exception;
			}
		}
	}
}
