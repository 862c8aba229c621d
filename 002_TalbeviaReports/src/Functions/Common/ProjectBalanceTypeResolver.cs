using System.Threading.Tasks;

namespace Talbevia.Reports.Functions.Common
{
    public class ProjectBalanceTypeResolver : IResolveProjectBalanceType
    {
        /// <summary>
        /// The currency type when the project's currency is asked for, otherwise the base type.
        /// </summary>
        public Task<BalanceType> ResolveBalanceTypeAsync(bool shouldUseProjectCurrency, BalanceType baseType, BalanceType curyType)
        {
            return Task.FromResult(shouldUseProjectCurrency ? curyType : baseType);
        }
    }
}
