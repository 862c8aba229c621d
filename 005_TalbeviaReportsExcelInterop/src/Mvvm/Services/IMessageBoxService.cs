/*
 * Pairs awaitable Show...Async methods with ShowOrSchedule variants that return void and give
 * callers nothing to await. The confirmation and error prompts return a WinForms DialogResult.
 * Every method takes an optional native owner window handle, which is null by default.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Talbevia.Reports.ExcelInterop.Mvvm.Services;

public interface IMessageBoxService : IDisposable
{
    /// <summary>
    /// Marked NoDirectUsage in its name; like the other ShowOrSchedule methods, it returns void.
    /// </summary>
    void ShowOrScheduleExceptionIfNeededNoDirectUsage(
        Exception exception,
        nint? owner = default);

    Task ShowWarningAsync(
        string title,
        string message,
        nint? owner = default);

    void ShowOrScheduleWarning(
        string title,
        string message,
        nint? owner = default);

    Task ShowInfoAsync(
        string title,
        string message,
        nint? owner = default);

    void ShowOrScheduleInfo(
        string title,
        string message,
        nint? owner = default);

    Task<DialogResult> ShowConfirmationYesNoAsync(
        string title,
        string message,
        nint? owner = default);

    Task<DialogResult> ShowConfirmationOkCancelAsync(string title,
        string message,
        nint? owner = default);

    Task<DialogResult> ShowErrorOkCancelAsync(
        string message,
        nint? owner = default);
}
