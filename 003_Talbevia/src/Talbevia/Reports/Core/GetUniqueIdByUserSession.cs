/*
 * Builds an identifier from a fixed prefix and the current process's session ID; for example,
 * session 2 gives "TalbeviaReportsPro-2".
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
