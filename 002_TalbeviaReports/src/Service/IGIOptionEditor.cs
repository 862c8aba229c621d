/*
 * Asynchronously shows the option editor for one item and returns a boolean result.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.Service
{
    public interface IGIOptionEditor
    {
        Task<bool> ShowAsync(IGIOptionItemViewModel giOptionViewModel);
    }
}
