using System;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using Autofac;
using ExcelDna.ComInterop;
using ExcelDna.Integration;
using ExcelDna.Registration;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.IntelliSense;
using Talbevia.Reports.ExcelInterop.IntelliSense.Listeners;
using Talbevia.Reports.Functions.Registration;
using Talbevia.Reports.Properties;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace Talbevia.Reports
{
    /// <summary>
    /// The Reports add-in's start: Excel-DNA creates it and calls AutoOpen when Excel loads the
    /// add-in, and AutoClose when Excel unloads it.
    /// </summary>
    public sealed class AddIn : IExcelAddIn, IDisposable
    {
        AppEventsSink _appEventsSink;

        /// <summary>
        /// Builds the Reports container; <see cref="Common.Container"/> gives the same one.
        /// </summary>
        public static void InitContainer(Action<ContainerBuilder> onBeforeBuild = null) =>
            ServiceLocator.Container = new CompositionRoot().BuildContainer(onBeforeBuild);

        public void AutoOpen()
        {
            try
            {
                var application = (Application)ExcelDnaUtil.Application;

                ExcelRegistration.RegisterFunctions(ExcelRegistration.GetExcelFunctions().LocalizeFunctions());

                InitContainer();

                // Macros reach the add-in's Vba object through its COM registration.
                ComServer.DllRegisterServer();

                Resolve<IGetExcelApplication>().Application = application;

                BootstrapServices();

                _appEventsSink = new AppEventsSink((IConnectionPointContainer)application);

                // A workbook already open when the add-in loads raised no open event.
                var activeWorkbook = application.ActiveWorkbook;
                if (activeWorkbook != null)
                {
                    AppEventsSink.HandleWorkbookOpen(activeWorkbook);
                }
            }
            catch (Exception ex)
            {
                ReportError(ex);
            }
        }

        public void AutoClose()
        {
            ComServer.DllUnregisterServer();
            Dispose();
        }

        static void ReportError(Exception ex)
        {
            // Before the container is built only a plain message box can tell.
            if (ServiceLocator.Container == null)
            {
                MessageBox.Show(ex.ToString(), Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Resolve<IMessageBoxErrorHandler>().HandleIfNeeded(ex);
        }

        /// <summary>
        /// Resolved only so they are constructed and start their work now.
        /// </summary>
        static void BootstrapServices()
        {
            Resolve<IAreDynamicArraysSupported>();
            Resolve<IExcelCalculatedObservable>();
            Resolve<ISafeExcelCalculatedObservable>();
            Resolve<IArgumentAdditionalDescriptionProvider>();
            // F2's keyboard hook is a Windows call (user32), which Mono lacks.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT) Resolve<IBestMatchReplacer>();
        }

        static TService Resolve<TService>() => ServiceLocator.Container.Resolve<TService>();

        public void Dispose()
        {
            _appEventsSink?.Dispose();
            _appEventsSink = null;
        }
    }
}
