/*
 * Contract for gathering writeback entities into WritebackData between StartCollecting and
 * StopCollecting, with IsActive exposing that state and settable context for the current cell
 * address, connection and workbook options.
 */
using System.Collections.Generic;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.Reports.Writeback
{
	public interface IWritebackDataCollector
	{
		bool IsActive { get; }
		void StartCollecting();
		void StopCollecting();
		void Collect(IWritebackEntity entity);
		void Clear();
		IEnumerable<WritebackData> CollectedData { get; }
		WritebackData CurrentCellData { get; }
		string CurrentCellAddress { get; set; }
		AcumaticaConnection CurrentConnection { get; set; }
		WorkbookOptions CurrentOptions { get; set; }
	}
}
