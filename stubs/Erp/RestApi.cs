// Stand-in for the ERP server's REST contract-based API and its token endpoint, written from the add-in's calls:
// GET /entity (version and endpoints), entity/auth/login and logout (session cookie), JournalTransaction and
// BudgetForecast (PUT, GET by keys or id) with their actions ReleaseJournalTransaction and
// UpdateBudgetBalanceForAllLines answered 202 with a Location polled until 204 (done by then whether polled
// or not), identity/connect/token (password, authorization_code and refresh_token grants) for Bearer
// tokens, and identity/connect/authorize (the user's sign-in as Basic credentials, answered with a
// redirect carrying a one-time code).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Talbevia.Stubs.Erp
{
    static class RestApi
    {
        static readonly Dictionary<string, (int pollsLeft, Action complete)> _operations = new Dictionary<string, (int, Action)>();
        static readonly Dictionary<string, Principal> _refreshTokens = new Dictionary<string, Principal>();
        static readonly Dictionary<string, (Principal principal, string clientId, string redirectUri)> _codes = new Dictionary<string, (Principal, string, string)>();

        public static void Handle(Request request)
        {
            var s = request.Segments;
            var path = string.Join("/", s);
            if (request.Method == "POST" && path == "identity/connect/token")
                Token(request);
            else if (request.Method == "GET" && path == "identity/connect/authorize")
                Authorize(request);
            else if (request.Method == "POST" && path == "entity/auth/login")
            {
                var body = ParseBody(request);
                Program.StartSession(request, Program.SignIn((string)body["name"], (string)body["password"], (string)body["tenant"])
                                              ?? throw new HttpError(401, "Invalid credentials. Please try again."));
                Program.Reply(request, 204, null, null);
            }
            else if (request.Method == "POST" && path == "entity/auth/logout")
            {
                Program.Sessions.Remove(request.Context.Request.Cookies[Program.SessionCookie]?.Value ?? "");
                var authorization = request.Header("Authorization") ?? "";
                if (authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                    Program.AccessTokens.Remove(authorization.Substring(7).Trim());
                Program.Reply(request, 204, null, null);
            }
            else if (s[0] == "entity")
                Entity(request, Program.Authenticate(request) ?? throw new HttpError(401, "You are not logged in."));
            else
                throw new HttpError(404, $"Nothing is served at /{path}.");
        }

        static void Entity(Request request, Principal principal)
        {
            var s = request.Segments;
            var data = Program.Data;
            if (s.Length == 1 && request.Method == "GET")
            {
                var endpoints = data.Endpoints.Select(e => new JObject(new JProperty("name", e.Name), new JProperty("version", e.Version), new JProperty("href", $"/entity/{e.Name}/{e.Version}/")));
                Json(request, new JObject(new JProperty("version", data.Version), new JProperty("endpoints", new JArray(endpoints))));
                return;
            }
            if (s.Length < 4 || !data.Endpoints.Any(e => e.Name.Equals(s[1], StringComparison.OrdinalIgnoreCase) && e.Version == s[2]))
                throw new HttpError(404, s.Length < 4 ? "An entity is at /entity/<endpoint>/<version>/<entity>." : $"The endpoint [{s[1]}/{s[2]}] is not defined on this site.");
            var tenant = principal.Tenant;
            var writes = Writes.For(tenant);
            var rest = s.Skip(4).ToArray();
            var location = $"/entity/{s[1]}/{s[2]}/{s[3]}/{rest.FirstOrDefault()}/status/";
            Dictionary<string, JObject> store;
            Func<JObject, JObject> save;
            string key, action;
            Func<JObject, Action> start;
            switch (s[3])
            {
                case "JournalTransaction":
                    (store, save, action) = (writes.Batches, body => Writes.SaveBatch(tenant, body, false), "ReleaseJournalTransaction");
                    key = rest.Length == 2 && rest[0].Equals("GL", StringComparison.OrdinalIgnoreCase) ? rest[1] : rest.FirstOrDefault();
                    start = entity =>
                    {
                        // Checked at once (found, not released, balanced); released when the polling sees it done.
                        var batch = Writes.FindBatch(tenant, entity) ?? throw new HttpError(422, "No journal transaction matches the given keys.");
                        if (Writes.Get(batch, "Status") == "Released")
                            throw new HttpError(422, $"Batch {Writes.Get(batch, "BatchNbr")} is already released.");
                        Writes.SaveBatch(tenant, batch, true);
                        return () => Writes.ReleaseBatch(batch);
                    };
                    break;
                case "BudgetForecast":
                    (store, save, action) = (writes.Forecasts, body => Writes.SaveForecast(tenant, body), "UpdateBudgetBalanceForAllLines");
                    key = rest.Length == 2 ? rest[0] + "/" + rest[1] : rest.FirstOrDefault();
                    start = entity =>
                    {
                        var project = Writes.Get(entity, "Project") ?? throw new HttpError(422, "The forecast has no project.");
                        var revision = Writes.Get(entity, "Revision") ?? throw new HttpError(422, "The forecast has no revision.");
                        Writes.UpdateBudgetFromForecast(tenant, project, revision, false);
                        return () => Writes.UpdateBudgetFromForecast(tenant, project, revision, true);
                    };
                    break;
                default:
                    throw new HttpError(404, $"The entity {s[3]} is not defined in the endpoint [{s[1]}/{s[2]}].");
            }

            if (request.Method == "PUT" && rest.Length == 0)
                Json(request, save(ParseBody(request)));
            else if (request.Method == "POST" && rest.Length == 1 && rest[0] == action)
            {
                // A long-running action: 202 with the Location of its status, which answers 202 while it runs, then 204.
                var id = Guid.NewGuid().ToString();
                var complete = start(ParseBody(request)["entity"] as JObject ?? throw new HttpError(400, "The action's body has no entity."));
                var done = false;
                Action completeOnce = () => { if (!done) { done = true; complete(); } };
                _operations[id] = (Program.Polls, completeOnce);
                // The server runs the action whether its status is polled or not: done by the time the polls would take.
                Task.Delay(500 * (Program.Polls + 1)).ContinueWith(_ => { lock (Program.Lock) completeOnce(); });
                Program.Reply(request, 202, null, null, ("Location", location + id));
            }
            else if (request.Method == "GET" && rest.Length == 3 && rest[0] == action && rest[1] == "status" && _operations.TryGetValue(rest[2], out var operation))
            {
                if (operation.pollsLeft > 0)
                {
                    _operations[rest[2]] = (operation.pollsLeft - 1, operation.complete);
                    Program.Reply(request, 202, null, null, ("Location", location + rest[2]));
                    return;
                }
                _operations.Remove(rest[2]);
                operation.complete();
                Program.Reply(request, 204, null, null);
            }
            else if (request.Method == "GET" && rest.Length > 0)
                Json(request, (Guid.TryParse(key, out _) ? store.Values.FirstOrDefault(e => (string)e["id"] == key) : store.TryGetValue(key, out var found) ? found : null)
                              ?? throw new HttpError(404, "No entity satisfies the condition."));
            else
                throw new HttpError(405, $"{request.Method} /{string.Join("/", s)} is not served.");
        }

        /// <summary>
        /// The sign-in page: a client of the data file asks for a code; the user signs in (Basic credentials of a user
        /// of the client's tenant, else 401 asking for them) and is sent to the redirect address with the code, or with
        /// the error when the request is not for a code.
        /// </summary>
        static void Authorize(Request request)
        {
            var (clientId, redirectUri) = (request.Query["client_id"], request.Query["redirect_uri"]);
            if (string.IsNullOrEmpty(redirectUri) || !Program.Data.Clients.Any(c => c.Id == clientId))
                throw new HttpError(400, "invalid_client");
            var separator = redirectUri.Contains("?") ? "&" : "?";
            if (request.Query["response_type"] != "code")
            {
                Program.Reply(request, 302, null, null, ("Location", $"{redirectUri}{separator}error=unsupported_response_type"));
                return;
            }
            var principal = Program.Authenticate(request, clientId.Contains("@") ? clientId.Substring(clientId.LastIndexOf('@') + 1) : null)
                            ?? throw new HttpError(401, "Sign in to authorize the application.");
            var code = Guid.NewGuid().ToString("N");
            _codes[code] = (principal, clientId, redirectUri);
            Program.Reply(request, 302, null, null, ("Location", $"{redirectUri}{separator}code={code}"));
        }

        /// <summary>The token endpoint: a client of the data file and a user's password, a code it was given, or a refresh token.</summary>
        static void Token(Request request)
        {
            var form = HttpUtility.ParseQueryString(request.Body ?? "");
            var client = Program.Data.Clients.FirstOrDefault(c => c.Id == form["client_id"]);
            if (client == null || (client.Secret != null && client.Secret != form["client_secret"]))
                throw new HttpError(400, "invalid_client");
            Principal principal = null;
            if (form["grant_type"] == "password")
                principal = Program.SignIn(form["username"], form["password"], client.Id.Contains("@") ? client.Id.Substring(client.Id.LastIndexOf('@') + 1) : null);
            else if (form["grant_type"] == "authorization_code")
            {
                // A code serves once, for the client and redirect address it was given to.
                if (_codes.TryGetValue(form["code"] ?? "", out var given) && given.clientId == client.Id && given.redirectUri == form["redirect_uri"])
                    principal = given.principal;
                _codes.Remove(form["code"] ?? "");
            }
            else if (form["grant_type"] == "refresh_token" && _refreshTokens.TryGetValue(form["refresh_token"] ?? "", out principal))
                _refreshTokens.Remove(form["refresh_token"]);
            else if (form["grant_type"] != "refresh_token")
                throw new HttpError(400, "unsupported_grant_type");
            if (principal == null)
                throw new HttpError(400, "invalid_grant");
            var (accessToken, refreshToken) = (Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("N"));
            Program.AccessTokens[accessToken] = (principal, DateTime.UtcNow.AddHours(1));
            _refreshTokens[refreshToken] = principal;
            Json(request, new JObject(new JProperty("access_token", accessToken), new JProperty("expires_in", 3600), new JProperty("token_type", "Bearer"),
                                      new JProperty("refresh_token", refreshToken), new JProperty("scope", form["scope"] ?? "api offline_access")));
        }

        static JObject ParseBody(Request request)
        {
            try
            {
                using (var reader = new JsonTextReader(new StringReader(string.IsNullOrWhiteSpace(request.Body) ? "{}" : request.Body)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal })
                    return JObject.Load(reader);
            }
            catch (JsonReaderException e)
            {
                throw new HttpError(400, "The body is not JSON: " + e.Message);
            }
        }

        static void Json(Request request, JToken body) => Program.Reply(request, 200, "application/json", body.ToString(Formatting.None));
    }
}
