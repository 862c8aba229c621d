/*
 * Asynchronous entity-type lookups in the EDM model: find or get an entity by name, or list all
 * entity names.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.OData.Edm;

namespace Talbevia.Reports.Service
{
    public interface IGetEdmModelEntity
    {
        Task<IEdmEntityType> FindEntityAsync(string entityName);
        Task<IEdmEntityType> GetEntityAsync(string entityName);
        Task<IEnumerable<string>> GetAllEntityNamesAsync();
    }
}
