/*
 * Runs an async action that receives an IReportProgress; events are disabled unless told
 * otherwise, and a bool result is returned.
 */
using System;
using System.Threading.Tasks;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.ExcelInterop.Mvvm.Services;

public interface IStartLongRunningProcess
{
    Task<bool> ExecuteAsync(
        Func<IReportProgress, Task> action,
        bool shouldDisableEvents = true);
}
