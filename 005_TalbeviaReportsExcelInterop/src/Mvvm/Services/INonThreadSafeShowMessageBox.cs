/*
 * Synchronous counterpart of IMessageBoxService: each call returns only after the box is answered,
 * with a DialogResult or nothing. As the name states, these calls are not thread-safe, so callers
 * must pick the thread. Owner handles default to null.
 */
using System;
using System.Windows.Forms;

namespace Talbevia.Reports.ExcelInterop.Mvvm.Services;

public interface INonThreadSafeShowMessageBox
{
    DialogResult ShowErrorOkCancel(
        string message, 
        nint? owner = default);

    DialogResult ShowConfirmationOkCancel(
        string title,
        string message,
        nint? owner = default);

    DialogResult ShowConfirmationYesNo(
        string title,
        string message,
        nint? owner = default);

    void ShowExceptionIfNeeded(
        Exception exception,
        nint? owner = default);

    void ShowWarning(
        string title,
        string message,
        nint? owner = default);

    void ShowInfo(
        string title,
        string message,
        nint? owner = default);
}
