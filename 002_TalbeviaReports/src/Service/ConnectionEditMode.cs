/*
 * Purpose of opening the connection editor: adding, editing, interactive login or silent login.
 */
namespace Talbevia.Reports.Service
{
    public enum ConnectionEditMode
    {
        AddConnection,
        EditConnection,
        Login,
        LoginSilent,
    }
}
