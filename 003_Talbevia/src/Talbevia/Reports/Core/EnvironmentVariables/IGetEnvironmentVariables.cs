using System.Collections.Generic;

namespace Talbevia.Reports.Core.EnvironmentVariables
{
    public interface IGetEnvironmentVariables
    {
        /// <summary>
        /// Returns a snapshot of the process environment; names compare case-insensitively, as on
        /// Windows.
        /// </summary>
        IReadOnlyDictionary<string, string> Get();
    }
}
