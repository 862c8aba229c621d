/*
 * Runs worksheet function bodies against a computation context: an async overload with a
 * connection name, caller parameters and a cache-skip flag returns object, while a synchronous one
 * returns TResult.
 */
using System;
using System.Threading.Tasks;

namespace Talbevia.Reports.Functions.Common
{
public interface IFunctionRunner
{
bool AreAsyncCalculationsEnabled { get; set; }
object Run< TResult >( string connectionName , Func< IFunctionComputationContext , Task< TResult > > function , object[] callerParameters , string callerFunctionName , bool skipFunctionResultCache );
TResult Run< TResult >( Func< IFunctionComputationContext , TResult > function , string callerFunctionName );
}

}
