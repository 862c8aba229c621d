/*
 * Starts and stops the Excel-DNA add-in. AutoOpen sets process-wide rendering, network and
 * UI-culture settings, registers the localized worksheet functions, and builds the Autofac
 * container. It then hands the container the Excel Application, starts services and the WebSocket
 * server, attaches an AppEventsSink, and replays events for an already active workbook. Every
 * Resolve needs InitContainer to have run first. ReportError is the shared error sink, and
 * AppEventsSink uses it too.
 */
using System;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using System.Windows.Media;

using Autofac;

using ExcelDna.ComInterop;
using ExcelDna.Integration;
using ExcelDna.Registration;

using GalaSoft.MvvmLight.Threading;

using Microsoft.Office.Core;

using Talbevia.NX.Tools.Communication;
using Talbevia.NX.Tools.Functions.Registration;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.Shutdown;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.ProgressReporting;

using Application = Microsoft.Office.Interop.Excel.Application;

namespace Talbevia.NX.Tools
{
	public sealed class AddIn : IExcelAddIn, IDisposable
	{
		/// <summary>
		/// Created near the end of AutoOpen. AutoClose dereferences it without a check, so it
		/// relies on AutoOpen having reached that step.
		/// </summary>
		AppEventsSink? _appEventsSink;

		/// <summary>
		/// Replaces the static container that every Resolve call reads. onBeforeBuild is passed to
		/// the builder so callers can add registrations before it is built.
		/// </summary>
		public static void InitContainer(Action<ContainerBuilder>? onBeforeBuild = null) =>
			ServiceLocator.Container = CompositionRoot.BuildContainer(onBeforeBuild);

		public void AutoClose()
		{
			ComServer.DllUnregisterServer();
			_appEventsSink!.Dispose();
		}

		/// <summary>
		/// Because this is async void, the Excel-DNA call returns at the first await that does not
		/// complete at once. Everything sits inside the outer try so that no exception escapes into
		/// Excel.
		/// </summary>
		public async void AutoOpen()
		{
			var excelDnaApplication = ExcelDnaUtil.Application;

			try
			{
				//............................................................
				// IMPORTANT: Provoke architecture related exception here
				// - Ensures the problem can still be logged

				RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;

				SetupNetworkSettings();

				var application = (Application)excelDnaApplication;

				// Used when automatically defining localized name for functions
				CultureInfo.DefaultThreadCurrentUICulture =
					new CultureInfo(
						application.LanguageSettings.get_LanguageID(MsoAppLanguageID.msoLanguageIDUI));

				ExcelRegistration.RegisterFunctions(
					ExcelRegistration.GetExcelFunctions()
						.LocalizeFunctions());

				InitDispatcher();

				// Must run before every Resolve below, including the one in the catch block.
				InitContainer();

				try
				{
					// OPTIONAL re-register of COM interfaces at app start
					ComServer.DllRegisterServer();
				}
				catch (Exception ex)
				{
					// we check if we need to show a message box to the user
					Resolve<IErrorTelemetry>().TrackErrorIfNeeded(ex);

					Resolve<IMessageBoxService>().ShowOrScheduleInfo(
						Talbevia.Reports.Core.Properties.Resources.ProductName,
						Talbevia.Reports.Core.Properties.Resources
							.TalbeviaIsRunningWithoutVbaSupportUserAccessRights);
				}

				Resolve<IGetExcelApplication>().Application = application;

				EnsureReasonableRtdThrottleInterval();

				BootstrapServices();

				Resolve<IEmbeddedWebSocketServer>().Start();

				// Created only after the services are bootstrapped, because its handlers resolve
				// them. Events raised before this point are not seen.
				_appEventsSink = new((IConnectionPointContainer)excelDnaApplication);

				try
				{
					// The sink never sees a workbook that was already open when the add-in loaded,
					// so that workbook's window activation, activation and open handling are
					// replayed here.
					var activeWorkbook = application.ActiveWorkbook;

					if (activeWorkbook is not null)
					{
						AppEventsSink.HandleWindowActivate(application.ActiveWindow);
						AppEventsSink.HandleWorkbookActivate(activeWorkbook);
						// not calling OnWorkbookOpen as that check for IsPersonalMacrosWorkbook
						await AppEventsSink.HandleWorkbookOpenAsync(activeWorkbook.Name);
					}
				}
				catch
				{
					// An unknown error at this point is very very unlikely.
					// However, we must avoid escaping any exception because it may result in an Excel
					// crash due to the unsafe context)
				}
			}
			catch (ReflectionTypeLoadException ex)
			{
				foreach (Exception loaderException in ex.LoaderExceptions)
				{
					ReportError(loaderException);
				}
			}
			catch (Exception ex)
			{
				ReportError(ex);
			}
		}

		/// <summary>
		/// Without a container, the full exception text is shown in a WinForms message box. During
		/// shutdown the error is dropped instead. With a container, the registered handler decides
		/// whether to show it.
		/// </summary>
		public static void ReportError(Exception ex)
		{
			if (ServiceLocator.Container == null)
			{
				// ignore when Excel shuts down and we lost the container reference
				if (ShutdownIndicator.IsShuttingDown)
				{
					return;
				}

				MessageBox.Show(ex.ToString(), Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
			{
				Resolve<IMessageBoxErrorHandler>().HandleIfNeeded(ex);
			}
		}

		/// <summary>
		/// Process-wide ServicePointManager settings: up to 50 connections per endpoint, TLS 1.2
		/// only, Nagle and Expect: 100-continue off, and idle connections dropped after 2000 ms.
		/// </summary>
		public static void SetupNetworkSettings()
		{
			ServicePointManager.DefaultConnectionLimit = 50;
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			ServicePointManager.UseNagleAlgorithm = false;
			ServicePointManager.Expect100Continue = false;
			ServicePointManager.MaxServicePointIdleTime = 2000;
		}

		static void EnsureReasonableRtdThrottleInterval()
		{
			var rtdThrottleInterval =
				ServiceLocator.Container.Resolve<IRtdThrottleInterval>();

			rtdThrottleInterval.ThrottleInterval =
				TimeSpan.FromMilliseconds(300);
		}

		static void BootstrapServices()
		{
			// resolve these to instantiate them
			Resolve<ITelemetry>();
			Resolve<IIsSaveInProgressObservable>();
			Resolve<IAreDynamicArraysSupported>();
			Resolve<IMainThreadDispatcherScheduler>();
			Resolve<IExcelCalculatedObservable>();
			Resolve<ISwitchToMacroContext>();
			Resolve<IIsCalculationInProgressObservable>();
			Resolve<IGentleProgressStatusBarRenderer>();
			Resolve<ISafeExcelCalculatedObservable>();
		}

		static void InitDispatcher() => DispatcherHelper.Initialize();

		static TService Resolve<TService>() => ServiceLocator.Container.Resolve<TService>();

		/// <summary>
		/// A second call does nothing, because the field is cleared after the first.
		/// </summary>
		public void Dispose()
		{
			_appEventsSink?.Dispose();
			_appEventsSink = null;
		}
	}
}
