/*
 * Event argument with a handled flag and an OnHandled call that returns a bool.
 */
namespace Talbevia.Reports.ExcelInterop.IntelliSense
{
public interface IHandledEventArgs
{
bool IsHandled { get; }
bool OnHandled( );
}
}
