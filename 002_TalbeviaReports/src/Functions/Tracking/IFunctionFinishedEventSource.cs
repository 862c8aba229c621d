/*
 * Receives a notification each time a function finishes running.
 */
namespace Talbevia.Reports.Functions.Tracking
{
public interface IFunctionFinishedEventSource
{
void OnFunctionFinished( );
}
}
