/*
 * Wraps an HttpListener and turns incoming requests into workbook sockets. A request must carry a
 * 'workbook' query parameter and be a WebSocket upgrade; otherwise it is answered with 400 and the
 * caller gets null. The workbook name is passed on unnormalized, and the socket uses the
 * configured subprotocol and message type.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using JetBrains.Annotations;
using Talbevia.Reports.Core.Analytics;

namespace Talbevia.NX.Tools.Communication
{
    public class WorkbookSocketListener : IWorkbookSocketListener
    {
        private const string _workbookParamName = "workbook";

        private readonly IWebSocketSettings _settings;
        private readonly ITelemetry _telemetry;
        private readonly string _uriPrefix;
        private readonly HttpListener _httpListener;

        public WorkbookSocketListener(
            [NotNull] IWebSocketSettings settings,
            [NotNull] ITelemetry telemetry)
        {
            _settings = settings;
            _telemetry = telemetry;
            _uriPrefix = $"{(settings.IsSecure ? "https" : "http")}://{settings.Host}:{settings.Port}/";
            _httpListener = new HttpListener();
            _httpListener.Prefixes.Add(_uriPrefix);
        }

        public bool IsListening => _httpListener.IsListening;

        public void Start()
        {
            _httpListener.Start();
            Trace("Server listening on " + _uriPrefix);
        }

        public void Stop()
        {
            _httpListener.Stop();
        }

        /// <summary>
        /// Handles one request per call. Any failure is rethrown after an attempt to close the
        /// response, including the HttpListenerException raised when the listener stops during the
        /// wait.
        /// </summary>
        public async Task<IWorkbookSocket> AcceptWorkbookSocketAsync()
        {
            HttpListenerContext context = null;
            try
            {
                context = await _httpListener.GetContextAsync();
                NameValueCollection queryParams = HttpUtility.ParseQueryString(context.Request.Url.Query);
                // An empty value such as '?workbook=' passes this check; only a missing parameter
                // is rejected.
                string workbookName = queryParams[_workbookParamName];
                if (workbookName == null)
                {
                    RespondWithBadRequest(context, $"Workbook parameter not specified. URL: {context.Request.Url}");
                    return null;
                }

                if (context.Request.IsWebSocketRequest)
                {
                    var webSocketContext = await context.AcceptWebSocketAsync(_settings.SubProtocol);
                    return new WorkbookSocket(workbookName, webSocketContext.WebSocket, _settings.MessageType);
                }

                RespondWithBadRequest(context, $"Not a web socket request. URL: {context.Request.Url}");
                return null;
            }
            catch (Exception)
            {
                CloseResponseIfNeeded(context);
                throw;
            }
        }

        /// <summary>
        /// context is null when GetContextAsync itself failed. Errors from closing are swallowed so
        /// that the original exception is the one rethrown.
        /// </summary>
        private void CloseResponseIfNeeded(HttpListenerContext context)
        {
            try
            {
                context?.Response.Close();
            }
            catch (Exception)
            {
                // Ignore.
            }
        }

        /// <summary>
        /// Traces the reason, then ends the request with status 400.
        /// </summary>
        private void RespondWithBadRequest(HttpListenerContext context, string reason)
        {
            Trace(reason);
            context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
            context.Response.Close();
        }

        private void Trace(string message, object properties = null)
        {
            _telemetry.TrackTrace($"[workbook-socket-listener] {message}", properties?.ToTelemetryDictionary());
        }
    }
}
