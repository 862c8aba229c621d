/*
 * Verifies that clearing caches for a workbook resets each loaded connection except offline ones.
 * The fixture gives workbook "wb" three connections, one each Connected, Disconnected and Offline,
 * and expects exactly one reset for each of the first two and none for the offline one, so a
 * Disconnected status still counts as needing a reset.
 */
using Autofac.Extras.Moq;
using Talbevia.Reports.Core.Tests;
using Moq;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Talbevia.Reports.ExcelInterop.Connection
{
	[TestClass]
	public class ClearCachesForNonOfflineConnectionsServiceTests : AutoMockingTestsBase
	{
		private const string _workbookName = "wb";
		private readonly Mock<IGetLoadedConnections> _getLoadedConnectionsMock;
		private readonly Mock<IClearConnectionCache> _resetConnectionCacheMock;
		private readonly AcumaticaConnection _connectedConnection;
		private readonly AcumaticaConnection _disconnectedConnection;
		private readonly AcumaticaConnection _offlineConnection;
		private readonly ClearCachesForNonOfflineConnectionsService _service;

		public ClearCachesForNonOfflineConnectionsServiceTests()
		{
			_getLoadedConnectionsMock = Mocker.Mock<IGetLoadedConnections>();
			// Mocker.Mock returns the mock registered in the auto-mock container, so the service
			// built by Mocker.Create receives this same instance and the verifications see its
			// calls.
			_resetConnectionCacheMock = Mocker.Mock<IClearConnectionCache>();
			_connectedConnection = new AcumaticaConnection { Status = ConnectionStatus.Connected };
			_disconnectedConnection = new AcumaticaConnection { Status = ConnectionStatus.Disconnected };
			_offlineConnection = new AcumaticaConnection { Status = ConnectionStatus.Offline };

			// The setup matches only the name "wb", so the service must pass the workbook name
			// through unchanged to get these connections.
			_getLoadedConnectionsMock.Setup(g => g.GetLoadedConnections(_workbookName)).Returns(new[] { _connectedConnection, _disconnectedConnection, _offlineConnection });
			_service = Mocker.Create<ClearCachesForNonOfflineConnectionsService>();
		}

		[TestMethod]
		public void Resets_Cache_On_All_Connections_Except_Offline()
		{
			_service.ClearCachesForNonOfflineConnections(_workbookName);
			// Times.Once also fails if the same connection is reset twice.
			_resetConnectionCacheMock.Verify(r => r.ResetConnectionCache(_connectedConnection), Times.Once);
			_resetConnectionCacheMock.Verify(r => r.ResetConnectionCache(_disconnectedConnection), Times.Once);
			_resetConnectionCacheMock.Verify(r => r.ResetConnectionCache(_offlineConnection), Times.Never);
		}
	}
}
