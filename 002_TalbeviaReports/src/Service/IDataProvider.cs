/*
 * Asynchronously loads objects of a type given at runtime that match a filter string.
 */
namespace Talbevia.Reports.Service
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IDataProvider
    {
        Task<IEnumerable<object>> LoadAsync(System.Type objectType, string filter);
    }
}
