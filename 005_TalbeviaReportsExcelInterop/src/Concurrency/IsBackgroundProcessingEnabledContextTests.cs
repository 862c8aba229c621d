/*
 * Checks the enabled flag: true with no registrations, false after one registration, and true
 * again after the same object is registered and unregistered.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Autofac.Extras.Moq;
using FluentAssertions;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
	[TestClass]
	public class IsBackgroundProcessingEnabledContextTests : AutoMockingTestsBase
	{
		private readonly IsBackgroundProcessingEnabledContext _service;

		public IsBackgroundProcessingEnabledContextTests()
		{
			_service = Mocker.Create<IsBackgroundProcessingEnabledContext>();
		}

		[TestMethod]
		public void Returns_True_When_No_Stakeholders()
		{
			_service.Value.Should().BeTrue();
		}

		[TestMethod]
		public void Returns_False_When_At_Least_One_Stakeholder()
		{
			// The object is referenced nowhere else, yet Value still sees the entry, because the
			// count includes weak references whose targets may be dead.
			_service.Register(new object());
			_service.Value.Should().BeFalse();
		}

		[TestMethod]
		public void Returns_True_When_All_Stakeholders_Unregister()
		{
			var stakeholder = new object();
			_service.Register(stakeholder);
			_service.Unregister(stakeholder);
			_service.Value.Should().BeTrue();
		}
	}
}
