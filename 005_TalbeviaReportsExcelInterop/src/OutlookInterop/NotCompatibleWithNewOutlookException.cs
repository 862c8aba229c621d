/*
 * Wraps a caught exception in a TalbeviaException that always carries the fixed text
 * "NotCompatibleWithNewOutlookError".
 */
using System;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.ErrorHandling;

namespace Talbevia.Reports.ExcelInterop.OutlookInterop;

[Serializable]
public class NotCompatibleWithNewOutlookException : TalbeviaException
{
    public NotCompatibleWithNewOutlookException(Exception exception) : 
        base("NotCompatibleWithNewOutlookError", exception) {}

    /// <summary>
    /// Lets serialization rebuild the exception, handing stored data to the base.
    /// </summary>
    protected NotCompatibleWithNewOutlookException(SerializationInfo info, StreamingContext context) : 
        base(info, context) {}
}
