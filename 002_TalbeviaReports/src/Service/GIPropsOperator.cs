using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.OData.Edm;
using Talbevia.Reports.Properties;

namespace Talbevia.Reports.Service
{
    /// <summary>
    /// Answers questions about the columns of a generic inquiry from its entity type in the EDM
    /// model. Inquiry and column names are matched ignoring case, an exact match first.
    /// </summary>
    public class GIPropsOperator : IEntityPropsOperations
    {
        private readonly IGetEdmModelEntity _getEdmModelEntity;

        public GIPropsOperator(IGetEdmModelEntity getEdmModelEntity)
        {
            _getEdmModelEntity = getEdmModelEntity;
        }

        public async Task<bool> FieldNameExistsAsync(string giName, string propertyName)
        {
            return FindProperty(await _getEdmModelEntity.GetEntityAsync(giName), propertyName) != null;
        }

        public async Task<IEdmType> GetPropertyTypeDefinitionAsync(string giName, string propertyName)
        {
            return (await GetPropertyAsync(giName, propertyName)).Type.Definition;
        }

        public async Task<string[]> GetAllFieldNamesAsync(string giName)
        {
            return (await _getEdmModelEntity.GetEntityAsync(giName)).StructuralProperties().Select(property => property.Name).ToArray();
        }

        /// <summary>
        /// Columns of a type other than a primitive one are left out.
        /// </summary>
        public async Task<IEnumerable<(string name, EdmPrimitiveTypeKind type)>> GetAllDeclaredFieldsWithTypesAsync(string giName)
        {
            return (await _getEdmModelEntity.GetEntityAsync(giName)).DeclaredStructuralProperties()
                .Where(property => property.Type.IsPrimitive())
                .Select(property => (property.Name, property.Type.PrimitiveKind()))
                .ToList();
        }

        public async Task<string[]> GetDeclaredKeyFieldsAsync(string giName)
        {
            return (await _getEdmModelEntity.GetEntityAsync(giName)).Key()?.Select(property => property.Name).ToArray() ?? Array.Empty<string>();
        }

        public async Task<string> GetProperCaseNameAsync(string giName)
        {
            return (await _getEdmModelEntity.GetEntityAsync(giName)).Name;
        }

        public async Task<string> GetProperCasePropertyNameAsync(string giName, string propertyName)
        {
            return (await GetPropertyAsync(giName, propertyName)).Name;
        }

        private async Task<IEdmStructuralProperty> GetPropertyAsync(string giName, string propertyName)
        {
            return FindProperty(await _getEdmModelEntity.GetEntityAsync(giName), propertyName)
                ?? throw new ArgumentException(string.Format(Resources.ColumnDoesNotExistInTheGI, propertyName));
        }

        private static IEdmStructuralProperty FindProperty(IEdmEntityType entityType, string propertyName)
        {
            var properties = entityType.StructuralProperties().ToList();

            return properties.FirstOrDefault(property => string.Equals(property.Name, propertyName, StringComparison.Ordinal))
                ?? properties.FirstOrDefault(property => string.Equals(property.Name, propertyName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
