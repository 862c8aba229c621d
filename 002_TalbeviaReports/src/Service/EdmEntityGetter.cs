using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.OData.Edm;
using Talbevia.Reports.Exceptions;

namespace Talbevia.Reports.Service
{
    /// <summary>
    /// Finds the entity types of the generic inquiries in the connection's EDM model by name,
    /// ignoring case, as inquiry names are compared everywhere else.
    /// </summary>
    public class EdmEntityGetter : IGetEdmModelEntity
    {
        private readonly IGetEdmModel _getEdmModel;

        public EdmEntityGetter(IGetEdmModel getEdmModel)
        {
            _getEdmModel = getEdmModel;
        }

        /// <summary>
        /// An exact match wins over one that differs only in case.
        /// </summary>
        public async Task<IEdmEntityType> FindEntityAsync(string entityName)
        {
            if (string.IsNullOrWhiteSpace(entityName))
                return null;

            var entityTypes = (await GetEntityTypesAsync()).ToList();

            return entityTypes.FirstOrDefault(type => string.Equals(type.Name, entityName, StringComparison.Ordinal))
                ?? entityTypes.FirstOrDefault(type => string.Equals(type.Name, entityName, StringComparison.OrdinalIgnoreCase));
        }

        public async Task<IEdmEntityType> GetEntityAsync(string entityName)
        {
            return await FindEntityAsync(entityName)
                ?? throw new MetadataEntityNotFoundException(entityName);
        }

        public async Task<IEnumerable<string>> GetAllEntityNamesAsync()
        {
            return (await GetEntityTypesAsync()).Select(type => type.Name).ToList();
        }

        private async Task<IEnumerable<IEdmEntityType>> GetEntityTypesAsync()
        {
            return (await _getEdmModel.GetEdmModelAsync()).SchemaElements.OfType<IEdmEntityType>();
        }
    }
}
