/*
 * Drops stored inquiry metadata for a workbook given by name; the cancellation token is optional
 * and may be left null.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Autofac;
using Autofac.Core;
using Talbevia.Reports.Util.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Connection
{
    public interface IDropInquiryMetadataForNonOfflineConnections
    {
        System.Threading.Tasks.Task DropAsync(string workbookName, CancellationToken? cancellationToken = null);
    }
}
