using System.Collections.Generic;
using System.Linq;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.Reports.Writeback
{
	/// <summary>
	/// Keeps what writeback functions hand over while collecting. The data stays after
	/// StopCollecting, so the upload can read it and a cell calculated again finds its status,
	/// until Clear or the next StartCollecting.
	/// </summary>
	public class WritebackDataCollector : IWritebackDataCollector
	{
		private readonly object _lock = new object();
		private readonly List<WritebackData> _collectedData = new List<WritebackData>();

		public bool IsActive { get; private set; }

		public void StartCollecting()
		{
			lock (_lock)
			{
				_collectedData.Clear();
				IsActive = true;
			}
		}

		public void StopCollecting()
		{
			IsActive = false;
		}

		/// <summary>
		/// Only has an effect while collecting; the entity is tagged with the current cell,
		/// connection and options.
		/// </summary>
		public void Collect(IWritebackEntity entity)
		{
			lock (_lock)
			{
				if (!IsActive)
				{
					return;
				}
				_collectedData.Add(new WritebackData(CurrentConnection, CurrentOptions, CurrentCellAddress, entity));
			}
		}

		public void Clear()
		{
			lock (_lock)
			{
				_collectedData.Clear();
			}
		}

		public IEnumerable<WritebackData> CollectedData
		{
			get
			{
				lock (_lock)
				{
					return _collectedData.ToList();
				}
			}
		}

		/// <summary>
		/// The latest data collected from the current cell, or null.
		/// </summary>
		public WritebackData CurrentCellData
		{
			get
			{
				lock (_lock)
				{
					var address = CurrentCellAddress;
					return _collectedData.LastOrDefault(data => data.SourceAddress == address);
				}
			}
		}

		public string CurrentCellAddress { get; set; }

		public AcumaticaConnection CurrentConnection { get; set; }

		public WorkbookOptions CurrentOptions { get; set; }
	}
}
