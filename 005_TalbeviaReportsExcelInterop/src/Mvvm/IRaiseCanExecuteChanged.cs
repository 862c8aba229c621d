/*
 * A single call that asks a command to raise its CanExecuteChanged notification.
 */
namespace Talbevia.Reports.ExcelInterop.Mvvm;

public interface IRaiseCanExecuteChanged
{
    void RaiseCanExecuteChanged();
}
