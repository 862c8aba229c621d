using System;
using ExcelDna.Integration;
using Talbevia.Reports.Core.ErrorHandling;

namespace Talbevia.Reports.ErrorHandling
{
    /// <summary>
    /// A function's exception shows in its cell as the readable message of the exception and its
    /// inner exceptions, on one line. A cancelled calculation, an exception without any message to
    /// show, or anything that is not an exception gives #N/A.
    /// </summary>
    public class ConvertFunctionExceptionToResultService : IConvertFunctionExceptionToResult
    {
        public object Convert(object exception)
        {
            var message = (exception as Exception)?.GetFullMessage(" ");
            return string.IsNullOrEmpty(message) ? ExcelError.ExcelErrorNA : (object)message;
        }
    }
}
