namespace Talbevia.Reports.Writeback
{
	/// <summary>
	/// Something a writeback function hands to the IWritebackDataCollector to be sent to the server.
	/// </summary>
	public interface IWritebackEntity
	{
	}
}
