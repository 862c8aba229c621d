/*
 * Stores a boolean as an int holding 0 or 1 so Interlocked.CompareExchange can flip it atomically;
 * when several threads race on the same transition, each Try method succeeds for exactly one
 * caller and returns false when the flag is already in the target state.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
	/// <inheritdoc />
	[ExcludeFromCodeCoverage]
	public class AtomicBool : IAtomicBool
	{
		private const int _trueValue = 1;
		private const int _falseValue = 0;

		private int _zeroOrOne;

		/// <inheritdoc />
		public bool Value => _zeroOrOne == _trueValue;

		/// <inheritdoc />
		public bool TrySetFalseToTrue()
		{
			const bool desiredValue = true;
			const bool expectedValue = false;
			return TrySetWhen(desiredValue, expectedValue);
		}

		/// <inheritdoc />
		public bool TrySetTrueToFalse()
		{
			const bool desiredValue = false;
			const bool expectedValue = true;
			return TrySetWhen(desiredValue, expectedValue);
		}

		private bool TrySetWhen(bool setToValue, bool whenValue)
		{
			var expectedValue = whenValue ? _trueValue : _falseValue;
			var initialValue = Interlocked.CompareExchange(ref _zeroOrOne, setToValue ? _trueValue : _falseValue, expectedValue);
			// CompareExchange returns the prior value and writes only if it equalled the expected
			// one, so the swap happened exactly when the prior state matches whenValue; e.g.
			// TrySetFalseToTrue on 0 sees 0, false == false, and returns true, while on 1 it sees
			// 1 and returns false.
			var wasExchanged = (initialValue == _trueValue) == whenValue ? _trueValue : _falseValue;
			return wasExchanged == _trueValue;
		}
	}
}
