/*
 * Backs a dialog that lists the workbook's saved connections and lets the user add, edit and
 * remove them, view license status, recreate inquiries and log in. Setting Workbook rebuilds
 * Connections from the workbook. Add, edit, remove and manual login set a dirty flag, and
 * CloseWindow writes the list back when that flag is set. RecreateInquiriesAsync and AutoConnect
 * each create the shared cancellation source, set IsBusy and then clear both, so CancelConnect
 * stops whichever run holds the source. In Login mode AutoConnect first validates connections
 * silently, then prompts for each one still not connected, and closes the dialog when all succeed
 * or Excel alerts are off.
 */
using Autofac;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Input;
using Excel = Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Inquiry;
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.Mvvm.Services;
using Talbevia.Reports.ErrorHandling;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Util;
using Talbevia.Reports.Util.Concurrency;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Licensing;
using Talbevia.Reports.ExcelInterop.Mvvm;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using IShowConfirmationDialog = Talbevia.Reports.ExcelInterop.Mvvm.Services.INonThreadSafeShowMessageBox;
using Talbevia.Reports.ExcelInterop.ViewModel;

namespace Talbevia.Reports.ViewModel
{
	class ConnectionManagerViewModel : BasicDialogViewModel, IConnectionManagerViewModel
	{
		private readonly ISwitchToMainThread _switchToMainThread;
		private readonly IComponentContext _context;
		private readonly IConnectionEditor _connectionEditor;
		private ConnectionManagerMode _mode;
		private Excel.Workbook _workbook;
		/// <summary>
		/// Set by add, edit, remove and manual login; nothing in this class clears it, so once set
		/// every later close writes the list back.
		/// </summary>
		private bool _isDirty;
		private bool _isBusy;
		private string _progressStatus;
		/// <summary>
		/// Null between runs; each run creates a fresh source and disposes and nulls it in its
		/// finally block.
		/// </summary>
		private CancellationTokenSource _cancellationSource;
		private readonly IConnectionScopeResolver _scopeResolver;
		private readonly IMessageBoxService _messageBoxService;
		private readonly IMessageBoxErrorHandler _messageBoxErrorHandler;
		private readonly IShowConfirmationDialog _showConfirmationDialog;

		public ObservableCollection<IConnectionListViewModel> Connections { get; } = new ObservableCollection<IConnectionListViewModel>();

		public ConnectionManagerViewModel(ISwitchToMainThread switchToMainThread, IComponentContext context, IConnectionEditor connectionEditor,
			IConnectionScopeResolver scopeResolver, IMessageBoxService messageBoxService, IMessageBoxErrorHandler messageBoxErrorHandler,
			IShowConfirmationDialog showConfirmationDialog)
		{
			_switchToMainThread = switchToMainThread;
			_context = context;
			_connectionEditor = connectionEditor;
			_scopeResolver = scopeResolver;
			_messageBoxService = messageBoxService;
			_messageBoxErrorHandler = messageBoxErrorHandler;
			_showConfirmationDialog = showConfirmationDialog;
		}

		#region Commands

		private ICommand _closeWindowCommand;
		/// <summary>
		/// Commands are created lazily on first read; the guards of RecreateInquiries and
		/// AutoConnect read IsBusy, so they report not executable while a run is going.
		/// </summary>
		public ICommand CloseWindowCommand => _closeWindowCommand ?? (_closeWindowCommand = new RelayCommand(CloseWindow));
		private ICommand _addConnectionCommand;
		public ICommand AddConnectionCommand => _addConnectionCommand ?? (_addConnectionCommand = new RelayCommand(AddConnection));
		private ICommand _editConnectionCommand;
		public ICommand EditConnectionCommand => _editConnectionCommand ?? (_editConnectionCommand = new RelayCommand<IConnectionListViewModel>(EditConnection));
		private ICommand _removeConnectionCommand;
		public ICommand RemoveConnectionCommand => _removeConnectionCommand ?? (_removeConnectionCommand = new RelayCommand<IConnectionListViewModel>(RemoveConnection));
		private ICommand _showLicenseStatusCommand;
		public ICommand ShowLicenseStatusCommand => _showLicenseStatusCommand ?? (_showLicenseStatusCommand = new AwaitableRelayCommand<IConnectionListViewModel>(ShowLicenseStatus));
		private ICommand _recreateInquiriesCommand;
		public ICommand RecreateInquiriesCommand => _recreateInquiriesCommand ?? (_recreateInquiriesCommand = new AwaitableRelayCommand<IConnectionListViewModel>(RecreateInquiriesAsync, _ => !IsBusy));
		private IAsyncCommand _autoConnectCommand;
		public IAsyncCommand AutoConnectCommand => _autoConnectCommand ?? (_autoConnectCommand = new AwaitableRelayCommand(AutoConnect, () => !IsBusy));
		private ICommand _cancelConnectCommand;
		public ICommand CancelConnectCommand => _cancelConnectCommand ?? (_cancelConnectCommand = new RelayCommand(CancelConnect));

		#endregion

		/// <summary>
		/// Only meaningful while a run holds a source, since the field is null between runs.
		/// </summary>
		public CancellationToken CancellationToken => _cancellationSource.Token;

		public bool IsBusy
		{
			get => _isBusy;
			private set => Set(ref _isBusy, value);
		}

		public string ProgressStatus
		{
			get => _progressStatus;
			private set => Set(ref _progressStatus, value);
		}

		public ConnectionManagerMode Mode
		{
			get => _mode;
			set => Set(ref _mode, value);
		}

		public Excel.Workbook Workbook
		{
			get => _workbook;
			// Set runs first so that GetLoadedConnections reads the new workbook; each loaded
			// connection gets its own freshly resolved list view model, and the dirty flag is left
			// as it was.
			set
			{
				Set(ref _workbook, value);
				Connections.Clear();
				foreach (AcumaticaConnection connection in Common.GetLoadedConnections(_workbook))
				{
					var connectionVm = _context.Resolve<IConnectionListViewModel>();
					connectionVm.Connection = connection;
					Connections.Add(connectionVm);
				}
			}
		}

		public override string HelpUrl => "https://support.vendor.example/hc/articles/360015842151";

		#region Commands Implementation

		private void CloseWindow()
		{
			if (_isDirty)
			{
				// The list is saved from Connections, so removed entries drop out of the workbook;
				// if nothing changed, the dialog still closes without writing.
				Common.SaveConnectionsToWorkbook(_workbook, Connections.Select(c => c.Connection));
			}
			DialogResult = true;
		}

		private async Task RecreateInquiriesAsync(IConnectionListViewModel viewModel)
		{
			// Moves to the main thread before showing the prompt and touching bound properties;
			// answering anything but Yes returns before a source is created, so no busy state is
			// shown.
			await _switchToMainThread.YieldAsync();
			if (_showConfirmationDialog.ShowConfirmationYesNo(Resources.InquiriesConfigurationPromptTitle, Resources.RecreateInquiriesConfirmation, Owner) != System.Windows.Forms.DialogResult.Yes)
				return;
			// A new source is created for each run. CancelConnect cancels whichever source is
			// current, if a run is going.
			_cancellationSource = new CancellationTokenSource();
			IsBusy = true;
			try
			{
				IManageInquiry inquiryManager = _scopeResolver.Resolve<IManageInquiry>(viewModel.Connection);
				IEnumerable<Type> entityTypes = inquiryManager.GetAllEntityTypes();
				// The completion message appears only when the inner run returns true, meaning
				// every type was deleted and recreated; on false it has already stopped, and any
				// error has been reported.
				if (await RecreateInquiriesAsync(inquiryManager, entityTypes).WaitOrCancel(_cancellationSource.Token))
					_messageBoxService.ShowOrScheduleInfo(Resources.InquiriesConfigurationPromptTitle, Resources.CreateInquiriesCompleted, Owner);
			}
			catch (OperationCanceledException)
			{
			}
			finally
			{
				// Clearing the source here turns a later CancelConnect into a no-op.
				IsBusy = false;
				ProgressStatus = "";
				_cancellationSource.Dispose();
				_cancellationSource = null;
			}
		}

		/// <summary>
		/// Works through the types in order, deleting then recreating each, and stops at the first
		/// failure. With types A, B, C where creating B fails: A is recreated, B is deleted but not
		/// recreated, and C is untouched.
		/// </summary>
		private async Task<bool> RecreateInquiriesAsync(IManageInquiry inquiryManager, IEnumerable<Type> entityTypes)
		{
			foreach (Type entityType in entityTypes)
			{
				string inquiryName = inquiryManager.GetInquiryName(entityType);
				try
				{
					ProgressStatus = string.Format(Resources.DeletingInquiry, inquiryName);
					await inquiryManager.DeleteInquiryAsync(entityType);
				}
				catch (OperationCanceledException)
				{
					// A cancelled delete ends the run quietly, with no message.
					return false;
				}
				catch (Exception ex)
				{
					this._messageBoxErrorHandler.HandleIfNeeded(new TalbeviaException(Resources.ErrorDeletingInquiry.Format(inquiryName), ex), Owner);
					return false;
				}
				try
				{
					ProgressStatus = string.Format(Resources.ConfiguringInquiry, inquiryManager.GetInquiryName(entityType));
					await inquiryManager.CreateInquiryAsync(entityType);
				}
				catch (Exception ex)
				{
					_messageBoxErrorHandler.HandleIfNeeded(new TalbeviaException(Resources.ErrorCreatingInquiry.Format(inquiryName), ex), Owner);
					return false;
				}
			}
			return true;
		}

		private void AddConnection()
		{
			// The new connection receives its ID before the editor opens; if the editor returns
			// false, neither the list nor the dirty flag changes.
			var connection = new AcumaticaConnection();
			connection.ID = Guid.NewGuid();
			if (_connectionEditor.Show(ConnectionEditMode.AddConnection, connection, Connections.Select(c => c.ConnectionName)))
			{
				var viewModel = _context.Resolve<IConnectionListViewModel>();
				viewModel.Connection = connection;
				Connections.Add(viewModel);
				_isDirty = true;
			}
		}

		private void EditConnection(IConnectionListViewModel viewModel)
		{
			// The editor changes the connection object in place, so the row is refreshed from it
			// afterwards.
			if (_connectionEditor.Show(ConnectionEditMode.EditConnection, viewModel.Connection, Connections.Select(c => c.ConnectionName)))
			{
				viewModel.UpdateViewModelFromConnection();
				_isDirty = true;
			}
		}

		private void RemoveConnection(IConnectionListViewModel viewModel)
		{
			// Removal stays in memory until CloseWindow saves the list.
			Connections.Remove(viewModel);
			_isDirty = true;
		}

		private async Task ShowLicenseStatus(IConnectionListViewModel viewModel)
		{
			LicenseStatus status = await Common.GetLicenseStatusForUrlAsync(viewModel.Connection.Url, true);
			// LicensedModules is joined with ';'. A null or empty list shows as empty text.
			string message = $"{Resources.LicenseStatusTitle}: {(status.IsValid && !status.IsExpired ? Resources.LicenseStatusActive : Resources.LicenseStatusExpired)} " +
				$"\r\n{Resources.LicenseStatusModules}: {string.Join(";", status.LicensedModules ?? Enumerable.Empty<string>())} " +
				$"\r\nURL: { viewModel.Connection.Url} " +
				$"\r\n{Resources.LicenseStatusExpirationDate}: {status.ExpirationDate.ToShortDateString()}";
			_messageBoxService.ShowOrScheduleInfo(Resources.LicenseStatusTitle, message, Owner);
		}

		private async Task AutoConnect()
		{
			// A deferred query, so each enumeration reflects the current contents of Connections,
			// including after recursion.
			IEnumerable<string> allConnectionNames = Connections.Select(c => c.ConnectionName);
			bool cancelledAutoConnect = false;
			// Outside Login mode, or while left Ctrl is held, the method does nothing at all.
			if (_mode == ConnectionManagerMode.Login && !Keyboard.IsKeyDown(Key.LeftCtrl))
			{
				_cancellationSource = new CancellationTokenSource();
				IsBusy = true;
				ProgressStatus = Resources.Connecting;
				try
				{
					// ForEachAsync receives 4 as its first argument; rows already connected or
					// unable to connect are skipped.
					await Connections.ForEachAsync(4, async c =>
					{
						if (c.Connection.Status != ConnectionStatus.Connected && c.Connection.CanConnect)
						{
							var editViewModel = _context.Resolve<IConnectionEditViewModel>();
							editViewModel.Mode = ConnectionEditMode.LoginSilent;
							editViewModel.Connection = c.Connection;
							editViewModel.AllConnectionNames = allConnectionNames;

							try
							{
								// Setting the row's busy flag inside the try lets the finally
								// block clear it even on cancellation or an exception.
								c.IsBusy = true;
								if (await editViewModel.ValidateConnectionAsync(c.Connection).WaitOrCancel(_cancellationSource.Token))
								{
									c.UpdateViewModelFromConnection();
								}
								else
								{
									// Only the displayed text changes; the connection is still not
									// Connected, so it is prompted for below.
									c.Status = Resources.ConnectionFailed;
								}
							}
							finally
							{
								c.IsBusy = false;
							}
						}
					});
				}
				catch (OperationCanceledException)
				{
					// Cancellation skips the manual login prompts but still reaches the
					// DisplayAlerts check below.
					cancelledAutoConnect = true;
				}
				finally
				{
					IsBusy = false;
					ProgressStatus = "";
					_cancellationSource.Dispose();
				_cancellationSource = null;
				}

				// With Excel alerts off, no prompts are shown and the window closes, saving if
				// dirty, whatever the results were.
				if (!Common.ExcelApplication.DisplayAlerts)
				{
					CloseWindow();
				}
				else
				{
					if (!cancelledAutoConnect)
					{
						bool allConnected = true;
						// Prompts for each unconnected connection in turn; if the user cancels one
						// editor, prompting stops and the window stays open.
						foreach (IConnectionListViewModel item in Connections.Where(x => x.Connection.Status != ConnectionStatus.Connected))
						{
							if (_connectionEditor.Show(ConnectionEditMode.Login, item.Connection, allConnectionNames))
							{
								item.UpdateViewModelFromConnection();
								_isDirty = true;

								// The credentials just entered are copied to every connection and
								// saved, then AutoConnect runs again to revalidate them all.
								// Breaking with allConnected false keeps this call from closing
								// the window, leaving that decision to the nested run.
								if (_connectionEditor.IsSamePasswordForAllTenants)
								{
									foreach (IConnectionListViewModel connectionViewModel in Connections)
									{
										connectionViewModel.Connection.Username = item.Connection.Username;
										connectionViewModel.Connection.Password = item.Connection.Password;
										connectionViewModel.Connection.RememberMe = item.Connection.RememberMe;
										connectionViewModel.Connection.SaveCredentialsToRegistry();
									}
									await AutoConnect();
									allConnected = false;
									break;
								}
							}
							else
							{
								allConnected = false;
								break;
							}
						}
						if (allConnected)
						{
							CloseWindow();
						}
					}
				}
			}
		}

		private void CancelConnect()
		{
			// With no run going the source is null and this does nothing.
			_cancellationSource?.Cancel();
		}

		#endregion
	}
}
