/*
 * Async queries about the server behind a connection: its build version, the installed and latest
 * available customization versions, whether a customization is installed or needs updating, and
 * yes-or-no checks against named release thresholds. Each interface holds exactly one method, so
 * each check can be supplied on its own.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.Connection.AcumaticaVersion
{
    public interface IGetAcumaticaBuildVersionFromEntityEndpoint
    {
        Task<System.Version> TryGetVersionAsync();
    }

    public interface IGetAcumaticaVersion
    {
        Task<System.Version> GetVersionAsync();
    }

    public interface IGetCustomizationProjectVersion
    {
        Task<int?> FindAsync();
    }

    public interface IGetLatestAvailableCustomizationVersion
    {
        Task<int?> FindAsync();
    }

    public interface IIs2018R2OrNewer
    {
        Task<bool> IsNewerAsync();
    }

    public interface IIs2019R1OrNewer
    {
        Task<bool> IsNewerAsync();
    }

    public interface IIs2019R2OrNewer
    {
        Task<bool> IsNewerAsync();
    }

    public interface IIs2020R2OrNewer
    {
        Task<bool> IsNewerAsync();
    }

    public interface IIs2021R1OrNewer
    {
        Task<bool> IsNewerAsync();
    }

    public interface IIsCustomizationInstalled
    {
        Task<bool> IsInstalledAsync();
    }

    public interface IIsCustomizationUpdateRequired
    {
        Task<bool> IsRequiredAsync();
    }
}
