/*
 * Asynchronously returns the OData EDM model.
 */
using System.Threading.Tasks;
using Microsoft.OData.Edm;

namespace Talbevia.Reports.Service
{
    public interface IGetEdmModel
    {
        Task<IEdmModel> GetEdmModelAsync();
    }
}
