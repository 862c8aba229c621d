/*
 * A view that exposes a settable view model of a reference type.
 */
namespace Talbevia.Reports.View
{
    public interface IStronglyTypedView<TViewModel>
        where TViewModel : class
    {
        TViewModel ViewModel { get; set; }
    }
}
