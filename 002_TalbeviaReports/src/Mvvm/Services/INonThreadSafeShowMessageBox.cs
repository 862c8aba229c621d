/*
 * Shows exception, warning and info messages through three calls that mirror the scheduling
 * service. Each call takes an optional owner handle that defaults to null.
 */
using System;

namespace Talbevia.Reports.Mvvm.Services
{
    public interface INonThreadSafeShowMessageBox
    {
        void ShowExceptionIfNeeded(Exception exception, IntPtr? owner = null);
        void ShowWarning(string title, string message, IntPtr? owner = null);
        void ShowInfo(string title, string message, IntPtr? owner = null);
    }
}
