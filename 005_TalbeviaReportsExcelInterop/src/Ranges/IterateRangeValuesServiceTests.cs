/*
 * Checks that IterateRangeValuesService stops once the handler returns Break. The mocked range has
 * two areas. The first area's Value2 is a 2-row, 1-column array holding 42 and 43. The second
 * area's Value2 is the single value 44.
 */
using System;
using System.Collections;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.ExcelInterop.Ranges
{
	[TestClass]
	public class IterateRangeValuesServiceTests : AutoMockingTestsBase
	{
		private readonly Mock<Range> _range;
		private readonly Mock<Range> _firstArea;
		private readonly Mock<Range> _secondArea;
		private readonly IterateRangeValuesService _service;

		public IterateRangeValuesServiceTests()
		{
			_range = new Mock<Range>();
			_firstArea = new Mock<Range>();
			_secondArea = new Mock<Range>();

			_range
				.GetterReturnsMock(x => x.Areas)
				.Setup(x => x.GetEnumerator())
				.Returns(GetAreas);

			_firstArea
				.SetupGet(x => x.Value2)
				.Returns(new object[,] { { 42 }, { 43 } });

			_secondArea
				.SetupGet(x => x.Value2)
				.Returns(44);

			_service = Mocker.Create<IterateRangeValuesService>();
		}

		/// <summary>
		/// A new enumerator is built on each call, so every enumeration of Areas starts again at
		/// the first area.
		/// </summary>
		private IEnumerator GetAreas()
		{
			return new[] { _firstArea.Object, _secondArea.Object }
				.GetEnumerator();
		}

		[TestMethod]
		public void Stops_Iteration_If_Break_Command_Issued()
		{
			var handler = new Mock<Func<object, IterationNextStep>>();

			handler.Setup(x => x(42))
				.Returns(IterationNextStep.Continue);
			handler.Setup(x => x(43))
				.Returns(IterationNextStep.Break);

			// Trace: 42 gives Continue and 43 gives Break, so the first area returns Break. The
			// loop over areas then ends before the second area's 44 is read.
			_service.Iterate(_range.Object, handler.Object);

			handler.VerifyOnce(x => x(42));
			handler.VerifyOnce(x => x(43));
			// The handler has no setup for 44, so only this verification shows that the second
			// area was skipped.
			handler.VerifyNever(x => x(44));
		}
	}
}
