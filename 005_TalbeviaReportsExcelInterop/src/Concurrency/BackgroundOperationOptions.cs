using System;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
	/// <summary>
	/// Options to configure any kind of background operation. 
	/// </summary>
	public class BackgroundOperationOptions
	{
		/// <summary>
		/// The interval to wait between subsequent invocations of <see cref="WorkerFactory"/>
		/// </summary>
		public TimeSpan Interval { get; }

		/// <summary>
		/// Method called to kick off the task which will later be awaited.
		/// </summary>
		public Func<Task> WorkerFactory { get; }

		/// <summary>
		/// Create an instance of <see cref="BackgroundOperationOptions"/>.
		/// </summary>
		public BackgroundOperationOptions(TimeSpan interval, Func<Task> workerFactory)
		{
			Interval = interval;
			WorkerFactory = workerFactory;
		}
	}
}
