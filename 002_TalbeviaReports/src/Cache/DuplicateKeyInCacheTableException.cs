using System;

namespace Talbevia.Reports.Cache
{
	/// <summary>
	/// Thrown when a row loaded into a cache table that forbids duplicate keys clashes with a row
	/// already stored.
	/// </summary>
	public class DuplicateKeyInCacheTableException : Exception
	{
		public DuplicateKeyInCacheTableException(object violatingRow)
			: base($"A row of {violatingRow.GetType().Name} has a key that is already in its cache table.")
		{
			ViolatingRow = violatingRow;
		}

		public object ViolatingRow { get; }
	}
}
