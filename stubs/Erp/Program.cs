// Stand-in for the ERP server (not reachable here), written from the add-in's calls: a console program serving
// on loopback the OData inquiries, the REST API and the SOAP screen API of 002 from data.json; this file holds
// the settings, the listener, the routing and the sign-in state (sessions, tokens) shared by the three APIs.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace Talbevia.Stubs.Erp
{
    class Request
    {
        public HttpListenerContext Context;
        public string Method;
        public string[] Segments;
        public NameValueCollection Query;
        public string Body;
        public string Root; // http://127.0.0.1:<port>/

        public string Header(string name) => Context.Request.Headers[name];
    }

    /// <summary>A signed-in user, by name, so sessions and tokens outlive a reload of the data file.</summary>
    class Principal
    {
        public string UserName, TenantName;
        public TenantData Tenant => Program.Data.Tenants[TenantName];
    }

    class Session
    {
        public Principal Principal;
        public readonly Dictionary<string, Screen> Screens = new Dictionary<string, Screen>(StringComparer.OrdinalIgnoreCase);
    }

    class HttpError : Exception
    {
        public readonly int Status;
        public HttpError(int status, string message) : base(message) { Status = status; }
    }

    static class Program
    {
        public const string SessionCookie = "ASP.NET_SessionId";
        public static readonly object Lock = new object();
        public static ErpData Data;
        public static int Polls = 2;
        public static readonly Dictionary<string, Session> Sessions = new Dictionary<string, Session>();
        public static readonly Dictionary<string, (Principal principal, DateTime expires)> AccessTokens = new Dictionary<string, (Principal, DateTime)>();
        static string _dataPath;
        static DateTime _dataWriteTime;

        static int Main(string[] args)
        {
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { ["port"] = "5080", ["data"] = "data.json", ["polls"] = "2" };
            var settingsFile = Path.Combine(baseDir, "erp.settings");
            var lines = (File.Exists(settingsFile) ? File.ReadAllLines(settingsFile) : new string[0]).Concat(args).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"));
            foreach (var line in lines)
            {
                if (!line.Contains("="))
                {
                    Console.Error.WriteLine($"Setting '{line}' is not key=value. Usage: mono Erp.exe [port=5080] [data=path/to/data.json] [polls=2]");
                    return 2;
                }
                settings[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
            }
            _dataPath = Path.GetFullPath(Path.Combine(baseDir, settings["data"]));
            Polls = int.Parse(settings["polls"]);
            ReloadDataIfChanged();
            var root = $"http://127.0.0.1:{int.Parse(settings["port"])}/";
            var listener = new HttpListener();
            listener.Prefixes.Add(root);
            listener.Start();
            Console.WriteLine($"ERP stand-in serving {root} from {_dataPath} (tenants: {string.Join(", ", Data.Tenants.Keys)})");
            while (true)
            {
                var context = listener.GetContext();
                Task.Run(() => Serve(context, root));
            }
        }

        static void ReloadDataIfChanged()
        {
            var writeTime = File.GetLastWriteTimeUtc(_dataPath);
            if (Data != null && writeTime == _dataWriteTime)
                return;
            Data = ErpData.Load(_dataPath);
            _dataWriteTime = writeTime;
        }

        static void Serve(HttpListenerContext context, string root)
        {
            var raw = context.Request.RawUrl;
            var queryStart = raw.IndexOf('?');
            var request = new Request
            {
                Context = context,
                Method = context.Request.HttpMethod,
                Root = root,
                Segments = (queryStart < 0 ? raw : raw.Substring(0, queryStart)).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray(),
                Query = HttpUtility.ParseQueryString(queryStart < 0 ? "" : raw.Substring(queryStart + 1)),
            };
            try
            {
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    request.Body = reader.ReadToEnd();
                lock (Lock)
                {
                    ReloadDataIfChanged();
                    Route(request);
                }
            }
            catch (HttpError e)
            {
                // The REST API answers errors as {message, exceptionMessage}, the token endpoint as {error}, the rest as text.
                var api = request.Segments.FirstOrDefault();
                var body = api == "entity" ? Newtonsoft.Json.JsonConvert.SerializeObject(new { message = e.Message, exceptionMessage = e.Message })
                         : api == "identity" && e.Status == 400 ? Newtonsoft.Json.JsonConvert.SerializeObject(new { error = e.Message }) : null;
                Reply(request, e.Status, body != null ? "application/json" : "text/plain", body ?? e.Message,
                      e.Status == 401 && api != "entity" ? new[] { ("WWW-Authenticate", "Basic realm=\"ERP\"") } : new (string, string)[0]);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                Reply(request, 500, "text/plain", e.Message);
            }
            Console.WriteLine($"{request.Method} {raw} -> {context.Response.StatusCode}");
        }

        static void Route(Request request)
        {
            var s = request.Segments;
            var first = s.FirstOrDefault() ?? "";
            if (first.Equals("OData", StringComparison.OrdinalIgnoreCase) || first.Equals("ODataV4", StringComparison.OrdinalIgnoreCase))
            {
                var tenant = s.Length > 1 && Data.Tenants.ContainsKey(s[1]) ? Data.Tenants[s[1]] : null;
                var skip = tenant == null ? 1 : 2;
                var prefix = request.Root + string.Join("/", s.Take(skip)) + "/";
                OData.Handle(request, first.Length > 5, tenant, prefix, s.Skip(skip).ToArray());
            }
            else if (first == "t" && s.Length >= 5 && s[2] == "api" && s[3] == "odata" && s[4] == "gi")
            {
                var tenant = Data.Tenants.TryGetValue(s[1], out var t) ? t : throw new HttpError(404, $"Tenant '{s[1]}' not found.");
                OData.Handle(request, true, tenant, request.Root + string.Join("/", s.Take(5)) + "/", s.Skip(5).ToArray());
            }
            else if (first == "entity" || first == "identity")
                RestApi.Handle(request);
            else if (first.Equals("Soap", StringComparison.OrdinalIgnoreCase) && s.Length == 2 && s[1].EndsWith(".asmx", StringComparison.OrdinalIgnoreCase))
                SoapApi.Handle(request);
            else
                throw new HttpError(404, $"Nothing is served at /{string.Join("/", s)}.");
        }

        /// <summary>The user and tenant of a request: Basic credentials (of a user of the tenant, when given), a Bearer token or a session cookie.</summary>
        public static Principal Authenticate(Request request, string tenant = null)
        {
            var authorization = request.Header("Authorization") ?? "";
            if (authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                string decoded;
                try
                {
                    decoded = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
                }
                catch (FormatException)
                {
                    return null;
                }
                var colon = decoded.IndexOf(':');
                return colon < 0 ? null : SignIn(decoded.Substring(0, colon), decoded.Substring(colon + 1), tenant);
            }
            if (authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                return AccessTokens.TryGetValue(authorization.Substring(7).Trim(), out var token) && token.expires > DateTime.UtcNow ? token.principal : null;
            return FindSession(request)?.Principal;
        }

        public static Session FindSession(Request request)
        {
            var cookie = request.Context.Request.Cookies[SessionCookie];
            return cookie != null && Sessions.TryGetValue(cookie.Value, out var session) ? session : null;
        }

        /// <summary>
        /// The user of a name ("name" or "name@tenant") and password in the tenant (when given), or null.
        /// </summary>
        public static Principal SignIn(string name, string password, string tenant)
        {
            var at = name?.LastIndexOf('@') ?? -1;
            if (at > 0 && Data.Tenants.ContainsKey(name.Substring(at + 1)))
            {
                tenant = tenant ?? name.Substring(at + 1);
                name = name.Substring(0, at);
            }
            var user = Data.Users.FirstOrDefault(u => u.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && u.Password == password &&
                                                     (string.IsNullOrEmpty(tenant) || u.Tenant.Equals(tenant, StringComparison.OrdinalIgnoreCase)));
            return user == null ? null : new Principal { UserName = user.Name, TenantName = user.Tenant };
        }

        public static void StartSession(Request request, Principal principal)
        {
            var id = Guid.NewGuid().ToString("N");
            Sessions[id] = new Session { Principal = principal };
            request.Context.Response.Headers.Add("Set-Cookie", $"{SessionCookie}={id}; path=/; HttpOnly");
        }

        public static void Reply(Request request, int status, string contentType, string body, params (string name, string value)[] headers)
        {
            var response = request.Context.Response;
            try
            {
                response.StatusCode = status;
                foreach (var (name, value) in headers)
                    response.Headers[name] = value;
                if (body != null && status != 204 && request.Method != "HEAD")
                {
                    var bytes = Encoding.UTF8.GetBytes(body);
                    response.ContentType = contentType + "; charset=utf-8";
                    response.ContentLength64 = bytes.Length;
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                response.Close();
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                // The client went away, or the answer was already sent.
            }
        }
    }
}
