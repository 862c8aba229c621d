/*
 * Single method that signals that a command's ability to execute may have changed.
 */
namespace Talbevia.Reports.Mvvm
{
    public interface IRaiseCanExecuteChanged
    {
        void RaiseCanExecuteChanged();
    }
}
