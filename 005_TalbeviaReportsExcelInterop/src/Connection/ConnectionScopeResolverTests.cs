/*
 * WidgetForTests is an empty class used only as a resolvable service. The test builds a real
 * Autofac container holding one instance, has the mocked connection scope expose that container as
 * Context, and checks that Resolve returns the same instance, so resolution must go through the
 * scope returned by IGetConnectionScope.
 */
using Autofac;
using Autofac.Extras.Moq;
using Talbevia.Reports.Core.Tests;
using Moq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using FluentAssertions;

namespace Talbevia.Reports.ExcelInterop.Connection
{
	public class WidgetForTests : IWidgetForTests
	{
		
	}

	[TestClass]
	public class ConnectionScopeResolverTests : AutoMockingTestsBase
	{
		private readonly Mock<AcumaticaConnection> _connectionMock;
		private readonly Mock<IConnectionScope> _connectionScopeMock;

		public ConnectionScopeResolverTests()
		{
			_connectionMock = new Mock<AcumaticaConnection>();
			_connectionScopeMock = new Mock<IConnectionScope>();
			// The setup matches only this connection object, so the resolver must pass its
			// connection argument straight to the lookup.
			Mocker.Mock<IGetConnectionScope>().Setup(g => g.GetConnectionScope(_connectionMock.Object)).Returns(_connectionScopeMock.Object);
		}

		[TestMethod]
		public void Resolves_From_Component_Context_Of_Connection_Scope()
		{
			var service = new WidgetForTests();
			var builder = new ContainerBuilder();
			builder.RegisterInstance(service).As<IWidgetForTests>();
			var context = builder.Build();
			_connectionScopeMock.SetupGet(s => s.Context).Returns(context);

			Mocker.Create<ConnectionScopeResolver>().Resolve<IWidgetForTests>(_connectionMock.Object).Should().BeSameAs(service);
		}
	}
}
