using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.Properties;

namespace Talbevia.Reports.Cache
{
	/// <summary>
	/// Thrown when an offline connection is asked for a value it never cached.
	/// </summary>
	public class NoRelevantCachedDataForOfflineConnectionException : TalbeviaException
	{
		public NoRelevantCachedDataForOfflineConnectionException(IAcumaticaConnection connection)
			: base(string.Format(Resources.NoRelevantCachedDataForOfflineConnectionP0GoBackOnline, connection.Name))
		{
			ShouldOfferStackTraceDetails = false;
		}
	}
}
