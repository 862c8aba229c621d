/*
 * Asynchronously computes an object result from an account class string argument.
 */
using System.Threading.Tasks;
using Talbevia.Reports.Functions.Common;

namespace Talbevia.Reports.Functions.GeneralLedger
{
public interface IAccountClassListFunctionComputer
{
Task<object> ComputeAsync(
IFunctionArgument< string > accountClass );
}
}
