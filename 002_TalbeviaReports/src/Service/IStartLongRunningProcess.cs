using System;
using System.Threading.Tasks;
using Talbevia.Reports.Mvvm;

namespace Talbevia.Reports.Service
{
    public interface IStartLongRunningProcess
    {
        /// <summary>
        /// Resolves false when the process does not complete, for example when it is cancelled.
        /// </summary>
        Task<bool> ExecuteAsync(Func<IReportProgress, Task> action);
    }
}
