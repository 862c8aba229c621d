using System;
using System.Reflection;
using Talbevia.Reports.Properties;

namespace Talbevia.Reports.ErrorHandling
{
    /// <summary>
    /// Turns an exception thrown by a worksheet function into the text its cell shows: the product
    /// name and the message of the exception that caused it, e.g. "Talbevia Reports ERROR:
    /// Connection X is not found in the workbook".
    /// </summary>
    public class ConvertFunctionExceptionToResultService : IConvertFunctionExceptionToResult
    {
        public object Convert(object exception)
        {
            if (!(exception is Exception error))
                return string.Format(Resources.FunctionError, Resources.ProductName, exception);

            // Tasks and reflection wrap the exception that was thrown; its message is the one
            // meant for the user.
            while (error.InnerException != null
                   && (error is TargetInvocationException || error is AggregateException aggregate && aggregate.InnerExceptions.Count == 1))
            {
                error = error.InnerException;
            }

            return string.Format(Resources.FunctionError, Resources.ProductName, error.Message);
        }
    }
}
