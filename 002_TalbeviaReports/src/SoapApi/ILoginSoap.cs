/*
 * Asynchronously logs in with a connection and returns a SOAP screen client.
 */
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.SoapApi
{
    public interface ILoginSoap
    {
        Task<AcumaticaSoap.ScreenSoap> LoginAsync(IAcumaticaConnection connection);
    }
}
