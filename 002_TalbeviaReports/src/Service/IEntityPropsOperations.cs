/*
 * Asynchronous metadata queries on a named inquiry's fields: existence checks, EDM type lookups
 * and all field names. It also returns declared fields with their primitive kinds, declared key
 * fields, and proper-case names.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.OData.Edm;

namespace Talbevia.Reports.Service
{
    public interface IEntityPropsOperations
    {
        Task<bool> FieldNameExistsAsync(string giName, string propertyName);
        Task<IEdmType> GetPropertyTypeDefinitionAsync(string giName, string propertyName);
        Task<string[]> GetAllFieldNamesAsync(string giName);

        /// <summary>
        /// Pairs each declared field name with its EDM primitive type kind.
        /// </summary>
        Task<IEnumerable<(string name, EdmPrimitiveTypeKind type)>> GetAllDeclaredFieldsWithTypesAsync(string giName);

        Task<string[]> GetDeclaredKeyFieldsAsync(string giName);

        Task<string> GetProperCaseNameAsync(string giName);

        /// <summary>
        /// Returns a property name in its proper case for the given inquiry.
        /// </summary>
        Task<string> GetProperCasePropertyNameAsync(string giName, string propertyName);
    }
}
