/*
 * Tests how GetSpillInfoService.Find decides its result. It returns null when dynamic arrays are
 * unsupported and null when the range has no spill. Otherwise it returns a SpillInfo pairing the
 * spill parent of the range's top-left cell with that parent's spilling range. Each test sets up
 * the support flag first and then the range members it needs, so every test exercises one branch.
 */
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using System;
using System.Collections;
using System.Collections.Generic;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.ExcelInterop.Ranges
{
	[TestClass]
	public class GetSpillInfoServiceTests : AutoMockingTestsBase
	{
		/// <summary>
		/// Its AreDynamicArraysSupported setup chooses whether Find looks at the range at all.
		/// </summary>
		private readonly Mock<IAreDynamicArraysSupported> _areDynamicArraysSupported;
		private readonly Mock<IFakeRange> _range;
		private readonly GetSpillInfoService _service;

		public GetSpillInfoServiceTests()
		{
			_range = new Mock<IFakeRange>();
			_areDynamicArraysSupported = Mocker.Mock<IAreDynamicArraysSupported>();
			_service = Mocker.Create<GetSpillInfoService>();
		}

		[TestMethod]
		public void When_Dynamic_Arrays_Not_Supported_Returns_Null()
		{
			// No range member is set up here, so the test expects null before any spill data is
			// read.
			_areDynamicArraysSupported.Setup(x => x.AreDynamicArraysSupported).Returns(false);

			_service.Find(_range.Object).Should().BeNull();
		}

		[TestMethod]
		public void When_Range_Does_Not_Contain_Spill_Returns_Null()
		{
			_areDynamicArraysSupported.Setup(x => x.AreDynamicArraysSupported).Returns(true);
			_range.SetupGet(x => x.HasSpill).Returns(false);

			_service.Find(_range.Object).Should().BeNull();
		}

		[TestMethod]
		public void When_Range_Contains_Spill_Returns_Spill_Parent_And_Spill_Range_Of_Parent()
		{
			_areDynamicArraysSupported.Setup(x => x.AreDynamicArraysSupported).Returns(true);
			_range.SetupGet(x => x.HasSpill).Returns(true);

			// The range's Cells[1, 1] and that cell's SpillParent are set up as IFakeRange mocks,
			// so the expected parent is reached through the top-left cell and not the range
			// itself.
			var spillParent = _range.GetterReturns()
				.CastedMock<IFakeRange>(x => x.Cells[1, 1])
				.GetterReturns()
				.CastedMock<IFakeRange>(x => x.SpillParent);
			var spillingToRange = spillParent
				.GetterReturnsMock(x => x.SpillingToRange);

			// Passes only if the result equals a SpillInfo built from the parent mock and the
			// parent's SpillingToRange mock.
			_service.Find(_range.Object).Should()
				.Be(new SpillInfo(spillParent.Object, spillingToRange.Object));
		}

		/// <summary>
		/// Gives HasSpill, SpillParent and SpillingToRange concrete types so the mocks can set them
		/// up as typed getters.
		/// </summary>
		public interface IFakeRange : Range, IEnumerable<Range>
		{
			bool HasSpill { get; }
			Range SpillParent { get; }
			Range SpillingToRange { get; }

			// Const functions as used seem to get a warning for unreleasable COM interop object.
			// To mitigate that, declare which type of items the range returns.
			new IEnumerator<Range> GetEnumerator();
		}
	}
}
