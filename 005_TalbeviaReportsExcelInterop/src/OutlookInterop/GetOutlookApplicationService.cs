using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
using Talbevia.Reports.Core.Logging;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop.OutlookInterop
{
    /// <summary>
    /// Obtain a reference to a COM object representing a singleton Outlook application.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class GetOutlookApplicationService : IGetOutlookApplication
    {
        private readonly IMainThreadAssert _mainThreadAssert;
        private readonly IDebugLogger _debugLogger;

        public GetOutlookApplicationService(IMainThreadAssert mainThreadAssert, IDebugLogger debugLogger)
        {
            _mainThreadAssert = mainThreadAssert;
            _debugLogger = debugLogger;
        }

        /// <summary>
        /// Returns a running instance of the Outlook application, or starts a new one.
        /// </summary>
        public Application Application
        {
            get
            {
                // Outlook often creates hidden windows that pump messages, which is forbidden before Excel 2013.
                _mainThreadAssert.EnsureThreadIsMain();

                // A running instance is preferred, so a new one is started only when none can be
                // attached to.
                return FindExistingApplication() ?? CreateNewApplication();

            }
        }

        private static Application CreateNewApplication()
        {
            try
            {
                // Creating by class ID starts the classic Outlook COM server.
                var application = (Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));

                // Connect with default MAPI profile and get the inbox folder to bypass the profile selection dialog.
                application.GetNamespace("MAPI")?.GetDefaultFolder(OlDefaultFolders.olFolderInbox);

                return application;
            }
            catch (Exception ex) when (Process.GetProcessesByName("olk").Any())
            {
                throw new NotCompatibleWithNewOutlookException(ex);
            }
        }

        private Application FindExistingApplication()
        {
            // The process check avoids a slow or failing lookup when Outlook is not running.
            if (Process.GetProcessesByName("OUTLOOK").Any())
            {
                try
                {
                    return Marshal.GetActiveObject("Outlook.Application") as Application;
                }
                catch (Exception ex)
                {
                    // A failed attach is logged and then treated as no instance, which leads to
                    // starting a new one.
                    _debugLogger.WriteLine("Ignoring exception: {0}", ex);
                }
            }

            return null;
        }
    }
}
