using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Properties;

namespace Talbevia.Reports.Cache
{
	/// <summary>
	/// Thrown when a connection is offline and the cache database has no table to answer from.
	/// </summary>
	public class OfflineCacheUnavailableException : TalbeviaException
	{
		public OfflineCacheUnavailableException(string cacheName)
			: base(Resources.OfflineNoDataCached)
		{
			CacheName = cacheName;
			ShouldOfferStackTraceDetails = false;
		}

		/// <summary>
		/// The entity type or inquiry whose table was missing.
		/// </summary>
		public string CacheName { get; }
	}
}
