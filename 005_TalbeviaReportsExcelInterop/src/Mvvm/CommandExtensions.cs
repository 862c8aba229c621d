using System.Windows.Input;

namespace Talbevia.Reports.ExcelInterop.Mvvm
{
	/// <summary>
	///     Extensions for WPF commands off the <see cref="ICommand" /> interface.
	/// </summary>
	public static class CommandExtensions
	{
		/// <summary>
		///     Raises <see cref="ICommand.CanExecuteChanged" />.
		/// </summary>
		public static void RaiseCanExecuteChanged(this ICommand command)
		{
			(command as IRaiseCanExecuteChanged)?.RaiseCanExecuteChanged();
		}
	}
}
