using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.OData.Edm;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.Inquiry
{
    /// <summary>
    /// A smart refresh compares a column that changes with each changed row: a date column (its
    /// last modification time) or a binary one (a timestamp, held as text in the cache).
    /// </summary>
    public class GetGISmartRefreshCandidatesService : IGetGISmartRefreshCandidates
    {
        private static readonly EdmPrimitiveTypeKind[] _candidateKinds =
        {
            EdmPrimitiveTypeKind.DateTimeOffset,
            EdmPrimitiveTypeKind.Date,
            EdmPrimitiveTypeKind.Binary,
        };

        private readonly IEntityPropsOperations _entityPropsOperations;

        public GetGISmartRefreshCandidatesService(IEntityPropsOperations entityPropsOperations)
        {
            _entityPropsOperations = entityPropsOperations;
        }

        public async Task<IEnumerable<string>> GetSmartRefreshCandidateColumnNamesAsync(string inquiryName)
        {
            return (await _entityPropsOperations.GetAllDeclaredFieldsWithTypesAsync(inquiryName))
                .Where(field => _candidateKinds.Contains(field.type))
                .Select(field => field.name)
                .ToList();
        }
    }
}
