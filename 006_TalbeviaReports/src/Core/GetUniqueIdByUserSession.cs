/*
 * Builds a per-session identifier from a fixed prefix and the current process's Windows session
 * id.
 */
using System.Diagnostics;

namespace Talbevia.Reports.Core
{
    public class GetUniqueIdByUserSession : IGetUniqueIdByUserSession
    {
        public string GetUniqueIdPerUserSession()
        {
            return $"TalbeviaReportsPro-{Process.GetCurrentProcess().SessionId}";
        }
    }
}
