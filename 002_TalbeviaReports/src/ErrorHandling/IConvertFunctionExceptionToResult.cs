/*
 * Converts an exception, passed as object, into an object result.
 */
using System;

namespace Talbevia.Reports.ErrorHandling
{
public interface IConvertFunctionExceptionToResult
{
object Convert( object exception );
}
}
