using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Licensing;

namespace Talbevia.Reports.ExcelInterop.Mvvm.Services
{
    [ExcludeFromCodeCoverage]
    public class NonThreadSafeMessageBoxService : INonThreadSafeShowMessageBox
    {
        private readonly IMainThreadAssert _mainThreadAssert;
        private readonly IGetExcelApplication _getExcelApplication;
        private readonly IActiveWindowWrapperFactory _activeWindowWrapperFactory;
        private readonly IDisableWarningsContext _disableWarningsContext;
        private readonly IPotentialLicenseUpselling _potentialLicenseUpselling;

        public NonThreadSafeMessageBoxService(
            IMainThreadAssert mainThreadAssert,
            IGetExcelApplication getExcelApplication,
            IActiveWindowWrapperFactory activeWindowWrapperFactory,
            IDisableWarningsContext disableWarningsContext,
            IPotentialLicenseUpselling potentialLicenseUpselling)
        {
            _mainThreadAssert = mainThreadAssert;
            _getExcelApplication = getExcelApplication;
            _activeWindowWrapperFactory = activeWindowWrapperFactory;
            _disableWarningsContext = disableWarningsContext;
            _potentialLicenseUpselling = potentialLicenseUpselling;
        }

        public DialogResult ShowErrorOkCancel(string message, IntPtr? owner = null)
        {
            return ShowMessageBox(
                Resources.ErrorTitle,
                message,
                MessageBoxIcon.Error,
                MessageBoxButtons.OKCancel);
        }

        public DialogResult ShowConfirmationOkCancel(string title, string message, IntPtr? owner = null)
        {
            return ShowMessageBox(
                title,
                message,
                MessageBoxIcon.Question,
                MessageBoxButtons.OKCancel);
        }

        public DialogResult ShowConfirmationYesNo(string title, string message, IntPtr? owner = null)
        {
            return ShowMessageBox(
                title,
                message,
                MessageBoxIcon.Question,
                MessageBoxButtons.YesNo);
        }

        /// <summary>
        /// Without alerts (DisplayAlerts false or no Application), the original exception is
        /// rethrown. A missing license is offered as an upgrade rather than shown as an error. An
        /// empty full message shows nothing.
        /// </summary>
        public void ShowExceptionIfNeeded(Exception exception, IntPtr? owner = null)
        {
            // If we are called in non-interactive mode
            // (for example when executed from a dashboard),
            // then we throw the exception, so it can be caught
            // higher in the call stack or ignored completely.
            if (_getExcelApplication.Application?.DisplayAlerts != true)
            {
                // Rethrowing with "throw exception" resets the stack trace to this method.
                throw exception;
            }

            if (_potentialLicenseUpselling.HandleIfNeeded(exception, owner))
            {
                return;
            }

            var fullMessage = exception.GetFullMessage();
            if (string.IsNullOrEmpty(fullMessage))
            {
                return;
            }
                
            // Talbevia exceptions may carry their own title; anything else falls back to the
            // product name.
            var title = (exception as TalbeviaException)?.Title ?? Resources.ProductName;
            ShowMessageBox(title, fullMessage, MessageBoxIcon.Error);
        }

        public void ShowError(string title, string message, IntPtr? owner = null)
        {
            ShowOrThrow(title, message, MessageBoxIcon.Error);
        }

        /// <summary>
        /// The disabled-warnings check comes first, so a suppressed warning is dropped silently,
        /// even where ShowOrThrow would otherwise throw.
        /// </summary>
        public void ShowWarning(string title, string message, IntPtr? owner = null)
        {
            if (_disableWarningsContext.AreWarningsDisabled.Value)
            {
                return;
            }
            
            ShowOrThrow(title, message, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Unlike warnings and errors, info never throws when alerts are off; it is just dropped.
        /// </summary>
        public void ShowInfo(string title, string message, IntPtr? owner = null)
        {
            // Info messages are not that important, ignore them if disabled or in non-interactive mode 
            if (_getExcelApplication.Application?.DisplayAlerts != true)
            {
                return;
            }
            ShowMessageBox(title, message, MessageBoxIcon.Information);
        }
        
        /// <summary>
        /// All boxes are shown from here and must run on the main thread. With no owner given, the
        /// active window owns the box so it stays in front of it.
        /// </summary>
        private DialogResult ShowMessageBox(
            string title,
            string message,
            MessageBoxIcon icon,
            MessageBoxButtons buttons = MessageBoxButtons.OK,
            IntPtr? owner = null)
        {
            _mainThreadAssert.EnsureThreadIsMain();
            var owningWindow = owner == null ? _activeWindowWrapperFactory.Create() : new WindowWrapper(owner.Value);            
            return MessageBox.Show(owningWindow, message, title, buttons, icon);
        }

        /// <summary>
        /// A null Application counts the same as alerts being off, so the MessageBoxException is
        /// thrown.
        /// </summary>
        private void ShowOrThrow(string title, string message, MessageBoxIcon icon, MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            // Don't show warnings if there is no user interaction (i.e.
            // this component is used within `rl_run` that has DisplayAlerts set to false).
            // In that case, if the consumer is interested in a message, throw exception with the message.
            // Otherwise ignore it.
            if (_getExcelApplication.Application?.DisplayAlerts ?? false)
            {
                ShowMessageBox(title, message, icon, buttons);
                return;
            }
            throw new MessageBoxException(message);
        }
    }
}
