/*
 * Shows or schedules exception, warning and info messages. Each call takes an optional owner
 * handle, which defaults to null when omitted.
 */
using System;

namespace Talbevia.Reports.Mvvm.Services
{
    public interface IMessageBoxService
    {
        void ShowOrScheduleExceptionIfNeededNoDirectUsage(Exception exception, IntPtr? owner = null);
        void ShowOrScheduleWarning(string title, string message, IntPtr? owner = null);
        void ShowOrScheduleInfo(string title, string message, IntPtr? owner = null);
    }
}
