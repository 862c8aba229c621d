/*
 * Supplies an Outlook COM Application object for use from the main thread, reusing a running
 * Outlook instance when one can be reached and otherwise starting a new one.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
using Talbevia.Reports.Util.Concurrency;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace Talbevia.Reports.OutlookInterop
{
    /// <summary>
    /// Excluded from coverage because every path goes through live COM and process calls.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class GetOutlookApplicationService : IGetOutlookApplication
    {
        private readonly IMainThreadAssert _mainThreadAssert;

        public GetOutlookApplicationService(IMainThreadAssert mainThreadAssert)
        {
            _mainThreadAssert = mainThreadAssert;
        }

        public Application Application
        {
            get
            {
                // The thread check runs on every property read, before any COM call is made.
                _mainThreadAssert.EnsureThreadIsMain();

                // Nothing is cached, so each read repeats the process lookup and may start another
                // instance.
                return FindExistingApplication() ?? CreateNewApplication();
            }
        }

        /// <summary>
        /// Creates the instance from a COM class id, then opens the MAPI namespace and requests the
        /// default inbox folder; the returned folder is not kept.
        /// </summary>
        private static Application CreateNewApplication()
        {
            Application newApp =
                (Application) Activator.CreateInstance(
                    Marshal.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));

            NameSpace oNS = newApp.GetNamespace("MAPI");
            oNS?.GetDefaultFolder(OlDefaultFolders.olFolderInbox);

            return newApp;
        }

        /// <summary>
        /// Returns null when no process named OUTLOOK is running or attaching to the running object
        /// fails, which makes the getter fall back to creating a new instance.
        /// </summary>
        private static Application FindExistingApplication()
        {
            if (System.Diagnostics.Process.GetProcessesByName("OUTLOOK").Any())
            {
                try
                {
                    // Any exception from GetActiveObject is swallowed, and a returned object that
                    // is not an Application also yields null.
                    return Marshal.GetActiveObject("Outlook.Application") as Application;
                }
                catch
                {
                } //Ignored.
            }

            return null;
        }
    }
}
