using Talbevia.Reports.Data;

namespace Talbevia.Reports.Cache
{
	/// <summary>
	/// Holds one string value, stored as the only row of the <typeparamref name="TTable"/> table.
	/// </summary>
	public interface ISingleRecordValueCache<TTable> : IValueCache<string>
		where TTable : class, IStringRecord, new()
	{
	}
}
