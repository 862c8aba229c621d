/*
 * Exposes the operating system user name as a read-only string.
 */
namespace Talbevia.Reports.Util
{
    public interface IGetSystemUserName
    {
        string SystemUserName { get; }
    }
}
