/*
 * Supplies the per-session identifier used as both pipe name and registry value name.
 */
namespace Talbevia.Reports.Core
{
    public interface IGetUniqueIdByUserSession
    {
        string GetUniqueIdPerUserSession();
    }
}
