using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using Talbevia.Reports.Core.ErrorHandling;

namespace Talbevia.Reports.ExcelInterop.Mvvm
{
	/// <summary>
	///		Similar to <see cref="AwaitableRelayCommand{T}"/> but with dynamic <see cref="object"/> as generic type.
	/// </summary>
	public class AwaitableRelayCommand : AwaitableRelayCommand<object>, IAsyncCommand
	{
		/// <summary>
		///     Initializes a new instance of the <see cref="AwaitableRelayCommand" /> class that can always execute.
		/// </summary>
		/// <param name="messageBoxErrorHandler">The error handler.</param>
		/// <param name="executeMethod">The awaitable execution logic.</param>
		/// <exception cref="System.ArgumentNullException">If the execute argument is null.</exception>
		public AwaitableRelayCommand(IMessageBoxErrorHandler messageBoxErrorHandler, Func<Task> executeMethod)
			: base(messageBoxErrorHandler, _ => executeMethod())
		{
		}

		/// <summary>
		///     Initializes a new instance that can always execute; the error handler comes from
		///     the container.
		/// </summary>
		public AwaitableRelayCommand(Func<Task> executeMethod)
			: base(_ => executeMethod())
		{
		}

		/// <summary>
		///     Initializes a new instance whose error handler comes from the container.
		/// </summary>
		public AwaitableRelayCommand(Func<Task> executeMethod, Func<bool> canExecuteMethod)
			: base(_ => executeMethod(), _ => canExecuteMethod())
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="AwaitableRelayCommand" /> class.
		/// </summary>
		/// <param name="messageBoxErrorHandler">The error handler.</param>
		/// <param name="executeMethod">The awaitable execution logic.</param>
		/// <param name="canExecuteMethod">The execution status logic.</param>
		/// <exception cref="System.ArgumentNullException">If the execute argument is null.</exception>
		public AwaitableRelayCommand(
			IMessageBoxErrorHandler messageBoxErrorHandler,
			Func<Task> executeMethod,
			Func<bool> canExecuteMethod)
			: base(messageBoxErrorHandler, _ => executeMethod(), _ => canExecuteMethod())
		{
		}
	}
}
