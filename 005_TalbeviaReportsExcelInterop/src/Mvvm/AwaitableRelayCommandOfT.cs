using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using GalaSoft.MvvmLight.Command;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.ErrorHandling;

namespace Talbevia.Reports.ExcelInterop.Mvvm
{
	/// <summary>
	///     Allows you to add awaitable commands in mvvm pattern
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class AwaitableRelayCommand<T> : IAsyncCommand<T>, IRaiseCanExecuteChanged, ICommand
	{
		private readonly IMessageBoxErrorHandler _messageBoxErrorHandler;
		private readonly Func<T, Task> _executeMethod;
		private readonly RelayCommand<T> _underlyingCommand;
		private bool _isExecuting;

		/// <summary>
		///     Initializes a new instance of the <see cref="AwaitableRelayCommand{T}" /> class that can always execute.
		/// </summary>
		/// <param name="messageBoxErrorHandler">The error handler.</param>
		/// <param name="executeMethod">The awaitable execution logic.</param>
		///  <exception cref="ArgumentNullException">If the execute argument is null.</exception>
		public AwaitableRelayCommand(IMessageBoxErrorHandler messageBoxErrorHandler, Func<T, Task> executeMethod)
			: this(messageBoxErrorHandler, executeMethod, _ => true)
		{
		}

		/// <summary>
		///     Initializes a new instance that can always execute; the error handler comes from
		///     <see cref="ServiceLocator.Container"/>.
		/// </summary>
		public AwaitableRelayCommand(Func<T, Task> executeMethod)
			: this(executeMethod, _ => true)
		{
		}

		/// <summary>
		///     Initializes a new instance whose error handler comes from
		///     <see cref="ServiceLocator.Container"/>.
		/// </summary>
		public AwaitableRelayCommand(Func<T, Task> executeMethod, Func<T, bool> canExecuteMethod)
			: this(ServiceLocator.Container.Resolve<IMessageBoxErrorHandler>(), executeMethod, canExecuteMethod)
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="AwaitableRelayCommand{T}" /> class.
		/// </summary>
		/// <param name="messageBoxErrorHandler">The error handler.</param>
		/// <param name="executeMethod">The awaitable execution logic.</param>
		/// <param name="canExecuteMethod">The execution status logic.</param>
		/// <exception cref="ArgumentNullException">If the execute argument is null.</exception>
		public AwaitableRelayCommand(
			IMessageBoxErrorHandler messageBoxErrorHandler,
			Func<T, Task> executeMethod,
			Func<T, bool> canExecuteMethod)
		{
			_messageBoxErrorHandler = messageBoxErrorHandler;
			_executeMethod = executeMethod;
			// The inner command does nothing on execute; it exists only to evaluate canExecute and
			// raise CanExecuteChanged.
			_underlyingCommand = new RelayCommand<T>(x => { }, canExecuteMethod);
		}

		#region Implementation of ICommand

		/// <summary>
		///     Awaitable execute
		/// </summary>
		/// <param name="obj">Command parameter</param>
		/// <returns>Task awaiter</returns>
		public async Task ExecuteAsync(T obj)
		{
			try
			{
				// The flag makes CanExecute return false while running, so bound controls disable
				// and the command cannot start twice.
				_isExecuting = true;
				RaiseCanExecuteChanged();

				await _executeMethod(obj);
			}
			catch (Exception exception)
			{
				// Exceptions are handed to the error handler and never rethrown, so the returned
				// task never faults.
				_messageBoxErrorHandler.HandleIfNeeded(exception);
			}
			finally
			{
				// The finally block re-enables the command after success and after failure alike.
				_isExecuting = false;
				RaiseCanExecuteChanged();
			}
		}

		/// <inheritdoc />
		public ICommand Command => this;

		/// <summary>Called to check whether the command can execute.</summary>
		/// <returns>True if can execute, otherwise false.</returns>
		/// <param name="parameter">The command parameter.</param>
		public bool CanExecute(object parameter) => !_isExecuting && _underlyingCommand.CanExecute(parameter);

		/// <summary>
		///     An awaitable execute method
		///     <remarks>
		///         <para>We need returning void, because <see cref="ICommand" /> doesn't work with <see cref="Task" />.</para>
		///     </remarks>
		/// </summary>
		/// <param name="parameter">Command parameter</param>
		public async void Execute(object parameter) => await ExecuteAsync(parameter is null ? default : (T)parameter).ConfigureAwait(false);

		/// <inheritdoc />
		public event EventHandler CanExecuteChanged
		{
			// Handlers are stored on the inner command so that its RaiseCanExecuteChanged reaches
			// them.
			add => _underlyingCommand.CanExecuteChanged += value;
			remove => _underlyingCommand.CanExecuteChanged -= value;
		}

		/// <summary>Raises the <see cref="System.Windows.Input.ICommand.CanExecuteChanged" /> event</summary>
		public void RaiseCanExecuteChanged()
		{
			_underlyingCommand.RaiseCanExecuteChanged();
		}

		#endregion Implementation of ICommand
	}
}
