/*
 * Whether the connection manager opens in its default mode or for login.
 */
namespace Talbevia.Reports.Service
{
    public enum ConnectionManagerMode
    {
        Default,
        Login,
    }
}
