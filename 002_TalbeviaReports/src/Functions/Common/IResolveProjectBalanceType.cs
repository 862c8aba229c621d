/*
 * Asynchronously picks baseType or curyType, guided by the project-currency flag.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.Functions.Common
{
public interface IResolveProjectBalanceType
{
Task< BalanceType > ResolveBalanceTypeAsync( bool shouldUseProjectCurrency , BalanceType baseType , BalanceType curyType );
}
}
