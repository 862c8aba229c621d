using System;
using System.Linq;
using System.Threading.Tasks;

namespace Talbevia.Reports.Core
{
    public static class IgnoreException
    {
        /// <summary>
        /// Awaits the action and swallows an exception that is of one of the given types or derives
        /// from one (OperationCanceledException also covers TaskCanceledException). Any other
        /// exception propagates.
        /// </summary>
        public static async Task RunAsync(Func<Task> action, params Type[] exceptionTypes)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            try
            {
                await action();
            }
            catch (Exception exception) when (exceptionTypes != null && exceptionTypes.Any(type => type.IsInstanceOfType(exception)))
            {
            }
        }
    }
}
