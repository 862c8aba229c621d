/*
 * Builds awaitable relay commands for view models and gives each one the error handler this
 * factory received when it was constructed, so callers never pass a handler themselves. The
 * non-generic overloads wrap delegates that ignore the command parameter. The generic overloads
 * pass the parameter, typed as T, to the execute and can-execute delegates.
 */
using System;
using System.Threading.Tasks;
using Talbevia.Reports.Core.ErrorHandling;

namespace Talbevia.Reports.ExcelInterop.Mvvm
{
	/// <summary>
	///		Implementation of <see cref="IAwaitableRelayCommandFactory"/>.
	/// </summary>
	public class AwaitableRelayCommandFactory : IAwaitableRelayCommandFactory
	{
		/// <summary>
		/// Shared by all commands created here; any exception thrown by an execute delegate is
		/// passed to it instead of propagating.
		/// </summary>
		private readonly IMessageBoxErrorHandler _messageBoxErrorHandler;

		/// <summary>
		///     Creates a new <see cref="AwaitableRelayCommandFactory" /> instance.
		/// </summary>
		public AwaitableRelayCommandFactory(IMessageBoxErrorHandler messageBoxErrorHandler)
		{
			_messageBoxErrorHandler = messageBoxErrorHandler;
		}

		/// <inheritdoc />
		public AwaitableRelayCommand Create(Func<Task> execute)
		{
			// With no can-execute delegate, the command is enabled whenever it is not already
			// running.
			return new AwaitableRelayCommand(_messageBoxErrorHandler, execute);
		}

		/// <inheritdoc />
		public AwaitableRelayCommand Create(Func<Task> execute, Func<bool> canExecute)
		{
			return new AwaitableRelayCommand(_messageBoxErrorHandler, execute, canExecute);
		}

		/// <inheritdoc />
		public AwaitableRelayCommand<T> Create<T>(Func<T, Task> execute)
		{
			return new AwaitableRelayCommand<T>(_messageBoxErrorHandler, execute);
		}

		/// <inheritdoc />
		public AwaitableRelayCommand<T> Create<T>(Func<T, Task> execute, Func<T, bool> canExecute)
		{
			return new AwaitableRelayCommand<T>(_messageBoxErrorHandler, execute, canExecute);
		}
	}
}
