/*
 * Three connection states; Connected is listed first, so it is the default value zero.
 */
namespace Talbevia.Reports.ExcelInterop.Connection;

public enum ConnectionStatus
{
    Connected,
    Disconnected,
    Offline
}
