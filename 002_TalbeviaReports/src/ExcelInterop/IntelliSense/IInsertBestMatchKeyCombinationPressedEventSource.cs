/*
 * Disposable keypress listener that raises an event with handled-event arguments when the
 * insert-best-match key combination is pressed.
 */
using System;

using Talbevia.Reports.WinApi;

namespace Talbevia.Reports.ExcelInterop.IntelliSense
{
public interface IInsertBestMatchKeyCombinationPressedEventSource : IKeypressListener , IDisposable
{
event EventHandler< IHandledEventArgs > OnInsertBestMatchKeyCombinationPressed;
}
}
