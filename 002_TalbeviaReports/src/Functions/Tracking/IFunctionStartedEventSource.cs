/*
 * Receives a notification each time a function starts running.
 */
namespace Talbevia.Reports.Functions.Tracking
{
public interface IFunctionStartedEventSource
{
void OnFunctionStarted( );
}
}
