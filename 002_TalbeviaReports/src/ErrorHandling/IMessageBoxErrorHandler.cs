/*
 * Handles an exception if needed, with an optional owner window handle that defaults to null.
 */
using System;

namespace Talbevia.Reports.Core.ErrorHandling
{
public interface IMessageBoxErrorHandler
{
void HandleIfNeeded( Exception exception , IntPtr? owner = default );
}
}
