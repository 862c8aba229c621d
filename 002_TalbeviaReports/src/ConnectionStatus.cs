/*
 * The three states a connection can be in.
 */
using GalaSoft.MvvmLight;
using PdfSharp.Drawing;
using RestSharp;
using RestSharp.Authenticators.OAuth2;
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;

using Talbevia.Reports.Infrastructure;
using Microsoft.Office.Interop.Excel;

using Talbevia.Reports.BizappsPermissions;

using Task = System.Threading.Tasks.Task;
using Talbevia.Reports.AcumaticaSoap;
using Talbevia.Reports.Version;
using Talbevia.Reports.Inquiry;
using Talbevia.Reports.Api.GI;
using Talbevia.Reports.Connection.AcumaticaVersion;
using Talbevia.Reports.Options;
using Talbevia.Reports.Connection.Sso;
using Version = System.Version;

namespace Talbevia.Reports
{
    public enum ConnectionStatus
    {
        Connected,
        Disconnected,    
        /// <summary>
        /// Offline is separate from Disconnected, so a test such as status != Disconnected passes
        /// for an offline connection; a check meant to cover both must name both.
        /// </summary>
        Offline
    }
}
