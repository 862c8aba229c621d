using Autofac;
using GalaSoft.MvvmLight;
using Talbevia.Reports.Core;

namespace Talbevia.Reports.ExcelInterop.Mvvm
{
	/// <summary>
	///     This class containing the viewmodel used in the application.
	/// </summary>
	public abstract class ViewModelLocatorBase<TViewModel> : ObservableObject
		where TViewModel : class
	{
		private TViewModel _runtimeViewModel;
		private TViewModel _designtimeViewModel;

		/// <summary>
		///     Controls whether <see cref="RuntimeViewModel"/> should be automatically resolved.
		///     When override and returning false, make sure <see cref="RuntimeViewModel"/> is set manually.
		/// </summary>
		protected virtual bool ShouldResolveRuntimeViewModel => true;

		/// <summary>
		///     Exposes the runtime <typeparamref name="TViewModel"/> under another name to avoid conflicts with
		///     <see cref="ViewModel"/>, which returns the design time instance while in design.
		/// </summary>
		protected TViewModel RuntimeViewModel
		{
			get
			{
				// Resolution happens lazily on first read and only while no instance is set; a
				// null result is retried on the next read.
				if (_runtimeViewModel == null && ShouldResolveRuntimeViewModel) 
				{
					// This goes through the setter so that bindings to ViewModel are notified.
					RuntimeViewModel = ServiceLocator.Container.Resolve<TViewModel>();
				}

				return _runtimeViewModel;
			}
			set
			{
				_runtimeViewModel = value;
				// Change notification is raised for ViewModel, the public bound name, and not for
				// this protected property.
				RaisePropertyChanged(nameof(ViewModel));
			}
		}

		/// <summary>
		///     Gets the view model.
		/// </summary>
		public TViewModel ViewModel => ViewModelBase.IsInDesignModeStatic ? DesigntimeViewModel : RuntimeViewModel;

		/// <summary>
		///     Gets or sets the design time view model.
		/// </summary>
		public TViewModel DesigntimeViewModel
		{
			get => _designtimeViewModel;
			set
			{
				_designtimeViewModel = value;
				// Assigning this at design time refreshes the ViewModel binding.
				RaisePropertyChanged(nameof(ViewModel));
			}
		}
	}
}
