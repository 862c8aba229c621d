/*
 * Runs an async action that receives a progress reporter and returns a boolean outcome.
 */
using System;
using System.Threading.Tasks;
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.Service
{
    public interface IStartLongRunningProcess
    {
        Task<bool> ExecuteAsync(Func<IReportProgress, Task> action);
    }
}
