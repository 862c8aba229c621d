/*
 * Contract for getting a string identifier that is scoped to the current user session.
 */
namespace Talbevia.Reports.Core
{
    public interface IGetUniqueIdByUserSession
    {
        string GetUniqueIdPerUserSession();
    }
}
