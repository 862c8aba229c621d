// Stand-in for the ERP server's SOAP screen API (/Soap/.asmx, namespace http://www.acumatica.com/untyped/),
// written from the add-in's client contract (AcumaticaSoap.Designer.cs) and its callers: SOAP 1.1 envelopes for
// Login, Logout, Clear, Submit, Export and GetProcessStatus, with the commands (Key, Value, NewRow, Action, Field,
// Answer) run on the screens the writeback and the inquiry recreation use: GL301000 (journal batches), GL302010
// (budget), GL505510 (budget release) and SM208000 (generic inquiries).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace Talbevia.Stubs.Erp
{
    class Command
    {
        public string Type, ObjectName, FieldName, Value;
    }

    /// <summary>
    /// A screen's state in a session: the current record of each view, the rows added to each view, and the status of
    /// the process it last started. Values go into the current record; the screens below act on them.
    /// </summary>
    class Screen
    {
        public string Status = "NotExists", Message;
        public int PollsLeft;
        protected readonly Dictionary<string, JObject> Current = new Dictionary<string, JObject>();
        protected readonly Dictionary<string, List<JObject>> Added = new Dictionary<string, List<JObject>>();

        protected JObject Record(string view) => Current.TryGetValue(view ?? "", out var record) ? record : Current[view ?? ""] = new JObject();

        protected List<JObject> AddedRows(string view) => Added.TryGetValue(view, out var rows) ? rows : Added[view] = new List<JObject>();

        public virtual void SetValue(TenantData tenant, string view, string field, string value) => Record(view)[field] = value;

        public void NewRow(string view) => AddedRows(view).Add(Current[view] = new JObject(new JProperty("New", true)));

        public virtual void Action(TenantData tenant, string view, string action) => throw Error($"Action {action} is not served on this screen.");

        public string GetValue(string view, string field) => Current.TryGetValue(view ?? "", out var record) ? record[field]?.ToString() : null;

        public virtual IEnumerable<JObject> Rows(TenantData tenant, string view) => Enumerable.Empty<JObject>();

        protected void Reset()
        {
            Current.Clear();
            Added.Clear();
        }

        protected void ProcessStarted(string message)
        {
            Status = "InProcess";
            Message = message;
            PollsLeft = Program.Polls;
        }

        protected static HttpError Error(string message) => new HttpError(500, message);
    }

    static class SoapApi
    {
        const string Ns = "http://www.acumatica.com/untyped/", Xsi = "http://www.w3.org/2001/XMLSchema-instance";

        public static void Handle(Request request)
        {
            if (request.Method != "POST")
            {
                Program.Reply(request, 200, "text/plain", "Screen-based SOAP API: Login, Logout, Clear, Submit, Export, GetProcessStatus.");
                return;
            }
            try
            {
                XmlElement operation;
                try
                {
                    var document = new XmlDocument { XmlResolver = null };
                    document.LoadXml(request.Body);
                    operation = Children(Children(document.DocumentElement).First(e => e.LocalName == "Body")).First();
                }
                catch (Exception e) when (e is XmlException || e is InvalidOperationException)
                {
                    throw new HttpError(500, "The request is not a SOAP envelope: " + e.Message);
                }
                // Dispatched by SOAPAction as the server does, else by the body's element.
                var soapAction = request.Header("SOAPAction")?.Trim('"') ?? "";
                var name = soapAction.Contains("/") ? soapAction.Substring(soapAction.LastIndexOf('/') + 1) : operation.LocalName;
                if (name == "Login")
                {
                    var principal = Program.SignIn(Text(operation, "name"), Text(operation, "password"), null);
                    if (principal != null)
                        Program.StartSession(request, principal);
                    Respond(request, name, w => Elements(w, ("Code", principal == null ? "INVALID_CREDENTIALS" : "OK"),
                                                            ("Message", principal == null ? "Invalid credentials. Please try again." : null), ("SessionTimeout", "1200")));
                    return;
                }
                var session = Program.FindSession(request) ?? throw new HttpError(500, "You are not logged in.");
                var screenID = Text(operation, "screenID") ?? Text(operation, "screenName") ?? "";
                session.Screens.TryGetValue(screenID, out var screen);
                switch (name)
                {
                    case "Logout":
                        Program.Sessions.Remove(request.Context.Request.Cookies[Program.SessionCookie].Value);
                        Respond(request, name, null);
                        break;
                    case "Clear":
                        session.Screens.Remove(screenID);
                        Respond(request, name, null);
                        break;
                    case "GetProcessStatus":
                        if (screen?.Status == "InProcess" && screen.PollsLeft-- <= 0)
                            screen.Status = "Completed";
                        Respond(request, name, w => Elements(w, ("Status", screen?.Status ?? "NotExists"), ("Seconds", "0"), ("Message", screen?.Message)));
                        break;
                    case "Submit":
                        var outputs = Run(session, screenID, Commands(operation));
                        Respond(request, name, w =>
                        {
                            if (outputs.Count == 0)
                                return;
                            w.WriteStartElement("Content", Ns);
                            w.WriteStartElement("Containers", Ns);
                            foreach (var container in outputs.GroupBy(o => Program.Data.Screens.TryGetValue(screenID, out var map) && map.TryGetValue(o.ObjectName ?? "", out var c) ? c : o.ObjectName))
                            {
                                // Fields come before Name, in the contract's order.
                                w.WriteStartElement("Container", Ns);
                                w.WriteStartElement("Fields", Ns);
                                foreach (var field in container)
                                {
                                    w.WriteStartElement("Field", Ns);
                                    Elements(w, ("FieldName", field.FieldName), ("ObjectName", field.ObjectName), ("Value", field.Value));
                                    w.WriteEndElement();
                                }
                                w.WriteEndElement();
                                w.WriteElementString("Name", Ns, container.Key);
                                w.WriteEndElement();
                            }
                            w.WriteEndElement();
                            w.WriteEndElement();
                        });
                        break;
                    case "Export":
                        // The Field commands name the columns; each row of their views is one line of text cells.
                        var columns = Run(session, screenID, Commands(operation));
                        var rows = columns.Select(f => f.ObjectName).Distinct().SelectMany(view => session.Screens[screenID].Rows(session.Principal.Tenant, view))
                                          .Select(row => columns.Select(f => row[f.FieldName]?.ToString() ?? "").ToList()).ToList();
                        if (Text(operation, "includeHeaders") == "true")
                            rows.Insert(0, columns.Select(f => f.FieldName).ToList());
                        if (int.TryParse(Text(operation, "topCount"), out var top) && top > 0)
                            rows = rows.Take(top).ToList();
                        Respond(request, name, w =>
                        {
                            foreach (var row in rows)
                            {
                                w.WriteStartElement("ArrayOfString", Ns);
                                row.ForEach(cell => w.WriteElementString("string", Ns, cell));
                                w.WriteEndElement();
                            }
                        });
                        break;
                    default:
                        throw new HttpError(500, $"The operation {name} is not served by this stand-in.");
                }
            }
            catch (HttpError e)
            {
                Envelope(request, 500, w =>
                {
                    w.WriteStartElement("soap", "Fault", "http://schemas.xmlsoap.org/soap/envelope/");
                    w.WriteElementString("faultcode", "soap:Server");
                    w.WriteElementString("faultstring", "System.Web.Services.Protocols.SoapException: Server was unable to process request. ---> PX.Data.PXException: Error: " + e.Message);
                    w.WriteEndElement();
                });
            }
        }

        /// <summary>Runs the commands on the session's screen and gives the Field commands, their values read after all have run.</summary>
        static List<Command> Run(Session session, string screenID, List<Command> commands)
        {
            if (!session.Screens.TryGetValue(screenID, out var screen))
            {
                switch (screenID)
                {
                    case "GL301000": screen = new JournalScreen(); break;
                    case "GL302010": screen = new BudgetScreen(); break;
                    case "GL505510": screen = new BudgetReleaseScreen(); break;
                    case "SM208000": screen = new InquiryDesignScreen(); break;
                    default: throw new HttpError(500, $"Screen {screenID} is not served.");
                }
                session.Screens[screenID] = screen;
            }
            var tenant = session.Principal.Tenant;
            foreach (var command in commands)
            {
                // Key says how the screen finds a record (by the values that follow); Answer replies to a dialog.
                if (command.Type == "Value")
                    screen.SetValue(tenant, command.ObjectName, command.FieldName, command.Value);
                else if (command.Type == "NewRow")
                    screen.NewRow(command.ObjectName);
                else if (command.Type == "Action")
                    screen.Action(tenant, command.ObjectName, command.FieldName);
            }
            var outputs = commands.Where(c => c.Type == "Field").ToList();
            outputs.ForEach(output => output.Value = screen.GetValue(output.ObjectName, output.FieldName));
            return outputs;
        }

        /// <summary>The commands of a request, matched by local name; the type is the xsi:type, else the element's name.</summary>
        static List<Command> Commands(XmlElement operation) =>
            Children(Children(operation).FirstOrDefault(e => e.LocalName == "commands")).Select(e =>
            {
                var type = e.GetAttribute("type", Xsi);
                return new Command
                {
                    Type = type == "" ? e.LocalName : type.Substring(type.IndexOf(':') + 1),
                    ObjectName = Text(e, "ObjectName"),
                    FieldName = Text(e, "FieldName"),
                    Value = Text(e, "Value"),
                };
            }).ToList();

        static IEnumerable<XmlElement> Children(XmlNode node) => node?.ChildNodes.OfType<XmlElement>() ?? Enumerable.Empty<XmlElement>();

        static string Text(XmlElement parent, string localName)
        {
            var element = Children(parent).FirstOrDefault(e => e.LocalName == localName);
            return element == null || element.GetAttribute("nil", Xsi) == "true" ? null : element.InnerText;
        }

        static void Elements(XmlWriter w, params (string name, string value)[] elements)
        {
            foreach (var (name, value) in elements.Where(e => e.value != null))
                w.WriteElementString(name, Ns, value);
        }

        static void Respond(Request request, string operation, Action<XmlWriter> writeResult) => Envelope(request, 200, w =>
        {
            w.WriteStartElement(operation + "Response", Ns);
            if (writeResult != null)
            {
                w.WriteStartElement(operation + "Result", Ns);
                writeResult(w);
                w.WriteEndElement();
            }
            w.WriteEndElement();
        });

        static void Envelope(Request request, int status, Action<XmlWriter> writeBody) => Program.Reply(request, status, "text/xml", OData.Xml(w =>
        {
            w.WriteStartElement("soap", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
            w.WriteAttributeString("xmlns", "xsi", null, Xsi);
            w.WriteStartElement("soap", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
            writeBody(w);
            w.WriteEndDocument();
        }));
    }

    /// <summary>GL301000: a journal batch (view BatchModule) and its lines (GLTranModuleBatNbr), saved and released as the REST API does.</summary>
    class JournalScreen : Screen
    {
        static readonly Dictionary<string, string> _names = new Dictionary<string, string>
        {
            ["DateEntered"] = "TransactionDate", ["FinPeriodID"] = "PostPeriod", ["CuryID"] = "CurrencyID", ["CreateTaxTrans"] = "CreateTaxTransactions",
            ["AccountID"] = "Account", ["SubID"] = "Subaccount", ["ProjectID"] = "Project", ["TaskID"] = "ProjectTask", ["CostCodeID"] = "CostCode",
            ["RefNbr"] = "ReferenceNbr", ["TranDesc"] = "TransactionDescription", ["TaxCategoryID"] = "TaxCategory",
            ["CuryDebitAmt"] = "DebitAmount", ["CuryCreditAmt"] = "CreditAmount",
        };

        public override void SetValue(TenantData tenant, string view, string field, string value)
        {
            if (view == "BatchModule" && field == "BatchNbr")
                Reset();
            base.SetValue(tenant, view, field, value);
        }

        /// <summary>The screen's values as the REST entity has them: REST names, {"value": x}, flags and amounts typed.</summary>
        static JObject Entity(JObject record)
        {
            var entity = new JObject();
            foreach (var property in record.Properties().Where(p => p.Name != "New" && (string)p.Value != "<NEW>"))
            {
                var name = _names.TryGetValue(property.Name, out var n) ? n : property.Name;
                var text = (string)property.Value;
                var typed = bool.TryParse(text, out var flag) ? flag : name.EndsWith("Amount") || name == "Qty" ? decimal.Parse(text, CultureInfo.InvariantCulture) : (JToken)text;
                Writes.Set(entity, name, typed);
            }
            return entity;
        }

        public override void Action(TenantData tenant, string view, string action)
        {
            var batches = Writes.For(tenant).Batches;
            var number = GetValue("BatchModule", "BatchNbr");
            if (action == "Cancel")
                Reset();
            else if (action == "Save" || action == "Release")
            {
                var batch = Entity(Record("BatchModule"));
                batch["Details"] = new JArray(AddedRows("GLTranModuleBatNbr").Select(Entity));
                batch = Writes.SaveBatch(tenant, batch, action == "Release");
                Record("BatchModule")["BatchNbr"] = Writes.Get(batch, "BatchNbr");
                if (action == "Release")
                {
                    Writes.ReleaseBatch(batch);
                    ProcessStarted($"Batch {Writes.Get(batch, "BatchNbr")} released.");
                }
            }
            else if (action == "Delete")
            {
                if (number == null || !batches.ContainsKey(number) || Writes.Get(batches[number], "Status") == "Released")
                    throw Error($"There is no saved, unreleased batch {number} to delete.");
                batches.Remove(number);
                Reset();
            }
        }
    }

    /// <summary>GL302010: the budget lines (BudgetArticles) of the branch, ledger and year chosen in Filter.</summary>
    class BudgetScreen : Screen
    {
        public override void SetValue(TenantData tenant, string view, string field, string value)
        {
            if (view == "Filter")
                Added.Clear();
            // An account (the key, with the subaccount) locates another line, unless it goes into the row just added.
            else if (!Current.TryGetValue(view, out var line) || (field == "AccountID" && line["AccountID"] != null))
                AddedRows(view).Add(Current[view] = new JObject());
            base.SetValue(tenant, view, field, field == "AccountID" || field == "SubID" ? value?.Trim() : value);
        }

        public override void Action(TenantData tenant, string view, string action)
        {
            if (action != "Save")
                return;
            var data = Program.Data;
            string Filter(string field) => GetValue("Filter", field);
            var (branch, ledger, year) = (Filter("BranchID"), Filter("LedgerID") ?? throw Error("Choose a ledger."), Filter("FinYear") ?? throw Error("Choose a financial year."));
            if (data.Find(tenant, "TalbeviaReportsPro-Ledgers", "LedgerCD", ledger) == null || (branch != null && data.Find(tenant, "TalbeviaReportsPro-Branches", "BranchCD", branch) == null))
                throw Error($"Ledger '{ledger}' or branch '{branch}' was not found.");
            if (!data.GetRows(tenant, data.Inquiries["TalbeviaReportsPro-FinPeriods"]).Any(p => ((string)p["FinPeriodID"]).EndsWith(year)))
                throw Error($"Financial year {year} has no periods.");
            foreach (var line in AddedRows("BudgetArticles"))
            {
                string account = (string)line["AccountID"], sub = (string)line["SubID"];
                if (data.Find(tenant, "TalbeviaReportsPro-Accounts", "AccountCD", account) == null ||
                    (sub != null && data.Find(tenant, "TalbeviaReportsPro-Subaccounts", "SubaccountCD", sub.Replace("-", "")) == null))
                    throw Error($"Account '{account}' or subaccount '{sub}' was not found.");
                var existing = Rows(tenant, "BudgetArticles").FirstOrDefault(a => (string)a["AccountID"] == account && (string)a["SubID"] == sub);
                if (existing == null && line["New"] == null)
                    throw Error($"The budget has no line for account {account} and subaccount {sub}; add a row for it.");
                if (existing == null)
                    tenant.GLBudget.Add(existing = new JObject(new JProperty("BranchID", branch), new JProperty("LedgerID", ledger), new JProperty("FinYear", year)));
                foreach (var property in line.Properties().Where(p => p.Name != "New"))
                    existing[property.Name] = decimal.TryParse((string)property.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var amount) && property.Name != "AccountID" && property.Name != "SubID"
                        ? amount : property.Value;
                existing["Released"] = false;
            }
            Added.Clear();
            Current.Remove("BudgetArticles");
        }

        public override IEnumerable<JObject> Rows(TenantData tenant, string view) =>
            view != "BudgetArticles" ? base.Rows(tenant, view) :
            tenant.GLBudget.Where(a => new[] { "BranchID", "LedgerID", "FinYear" }.All(f => string.Equals((string)a[f], GetValue("Filter", f), StringComparison.OrdinalIgnoreCase)));
    }

    /// <summary>GL505510: budget lines selected by branch, ledger, year, account and subaccount, then released by Process.</summary>
    class BudgetReleaseScreen : Screen
    {
        static readonly string[] _keys = { "BranchID", "LedgerID", "FinYear", "AccountID", "SubID" };
        readonly List<JObject> _selected = new List<JObject>();

        public override void SetValue(TenantData tenant, string view, string field, string value)
        {
            base.SetValue(tenant, view, field, value?.Trim());
            if (field != "Selected")
                return;
            var line = tenant.GLBudget.FirstOrDefault(a => _keys.All(f => string.Equals(((string)a[f])?.Trim(), GetValue(view, f), StringComparison.OrdinalIgnoreCase)))
                       ?? throw Error("No budget line for " + string.Join(", ", _keys.Select(k => $"{k} {GetValue(view, k)}")) + ".");
            _selected.Remove(line);
            if (value == "True")
                _selected.Add(line);
        }

        public override void Action(TenantData tenant, string view, string action)
        {
            if (_selected.Count == 0)
                throw Error("No budget lines are selected.");
            _selected.ForEach(line => line["Released"] = true);
            ProcessStarted($"{_selected.Count} budget line(s) released.");
            _selected.Clear();
        }
    }

    /// <summary>SM208000: generic inquiry designs; saving one exposed via OData lists it in the tenant's service document, deleting hides it.</summary>
    class InquiryDesignScreen : Screen
    {
        public override void SetValue(TenantData tenant, string view, string field, string value)
        {
            if (view == "Designs" && field == "Name")
                Reset();
            base.SetValue(tenant, view, field, value);
        }

        public override void Action(TenantData tenant, string view, string action)
        {
            var name = GetValue("Designs", "Name");
            if (action == "Save")
            {
                if (name == null || AddedRows("Tables").Count == 0 || AddedRows("Results").Count == 0)
                    throw Error($"Inquiry '{name}' needs a name, a table and a result column.");
                if (string.Equals(GetValue("Designs", "ExposeViaOData"), "True", StringComparison.OrdinalIgnoreCase))
                    tenant.Hidden.Remove(name);
                else
                    tenant.Hidden.Add(name);
                return;
            }
            if (action == "Delete" && name == null)
                throw Error("No inquiry is named to delete.");
            // A name with no saved inquiry gives the screen a new record, which Delete drops without an error.
            if (action == "Delete")
                tenant.Hidden.Add(name);
            Reset();
        }
    }
}
