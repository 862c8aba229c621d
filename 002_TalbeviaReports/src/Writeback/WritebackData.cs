using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.Reports.Writeback
{
	/// <summary>
	/// One collected entity with the cell, connection and options it was collected under. Status is
	/// what the upload wrote for it; the cell shows it when it is calculated again.
	/// </summary>
	public class WritebackData
	{
		public WritebackData(AcumaticaConnection connection, WorkbookOptions options, string sourceAddress, IWritebackEntity entity)
		{
			Connection = connection;
			Options = options;
			SourceAddress = sourceAddress;
			Entity = entity;
		}

		public AcumaticaConnection Connection { get; }

		public WorkbookOptions Options { get; }

		public string SourceAddress { get; }

		public IWritebackEntity Entity { get; }

		public string Status { get; set; }
	}
}
