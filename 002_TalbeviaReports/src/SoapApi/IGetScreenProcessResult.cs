/*
 * Asynchronously obtains a process result from a SOAP screen for a screen ID.
 */
using System.Threading.Tasks;
using Talbevia.Reports.AcumaticaSoap;

namespace Talbevia.Reports.SoapApi
{
    public interface IGetScreenProcessResult
    {
        Task<ProcessResult> GetProcessResult(ScreenSoap screen, string screenID);
    }
}
