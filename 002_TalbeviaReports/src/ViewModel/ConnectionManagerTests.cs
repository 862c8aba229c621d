using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Connection;
using Talbevia.Reports.Connection.Sso;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Filesystem;
using Talbevia.Reports.Core.Licensing;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.Mvvm;
using Talbevia.Reports.Inquiry;
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.RestApi;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;
using Talbevia.Reports.Tests;

namespace Talbevia.Reports.ViewModel
{
    /// <summary>
    /// The connection manager's view model driven as its window drives it, its editor's view
    /// model as the editor's window drives it (the fields typed, Connect clicked), against the
    /// Excel and ERP stand-ins. The message boxes are mocks (their windows are WPF).
    /// </summary>
    [TestClass]
    public class ConnectionManagerTests
    {
        private ErpStandInForTests _erp;
        private ReportsHostForTests _host;
        private readonly Mock<IMessageBoxService> _messageBox = new Mock<IMessageBoxService>();
        private readonly Mock<IMessageBoxErrorHandler> _errorHandler = new Mock<IMessageBoxErrorHandler>();
        private readonly Mock<INonThreadSafeShowMessageBox> _confirmation = new Mock<INonThreadSafeShowMessageBox>();
        private readonly List<Exception> _errorsShown = new List<Exception>();
        private readonly Queue<Action<IConnectionEditViewModel>> _typedInEditor = new Queue<Action<IConnectionEditViewModel>>();
        private readonly List<string> _licenceFiles = new List<string>();

        [TestInitialize]
        public void Start()
        {
            _erp = new ErpStandInForTests();
            _host = new ReportsHostForTests();
            _errorHandler.Setup(h => h.HandleIfNeeded(It.IsAny<Exception>(), It.IsAny<IntPtr?>())).Callback<Exception, IntPtr?>((e, _) => _errorsShown.Add(e));
            // The Reports container built again as the start builds it, its dialogs replaced (their
            // windows are WPF); the commands find the error handler through the service locator.
            var application = Common.ExcelApplication;
            AddIn.InitContainer(builder =>
            {
                builder.RegisterInstance(_messageBox.Object);
                builder.RegisterInstance(_errorHandler.Object);
                builder.RegisterInstance(_confirmation.Object);
                // The list's rows pick their colours from WPF's brushes, which Mono hasn't: rows that show the status alone.
                builder.RegisterType<Row>().As<IConnectionListViewModel>();
                builder.RegisterType<Browser>().As<IGetAuthorizationCode>();
                builder.Register(c => new EditorWindow(c.Resolve<ILifetimeScope>(), _typedInEditor)).As<IConnectionEditor>().SingleInstance();
                // Excel's main-thread dispatcher is WPF's: here it is the stand-in's main thread (its command loop).
                var mainThread = new Mock<IDangerousRunOnMainThread>();
                mainThread.Setup(m => m.BeginInvoke(It.IsAny<Action>())).Callback<Action>(_host.Application.MainThread.Post);
                builder.RegisterInstance(mainThread.Object);
            });
            Common.Container.Resolve<IGetExcelApplication>().Application = application;
        }

        [TestCleanup]
        public void Stop()
        {
            _host.Dispose();
            _erp.Dispose();
            _licenceFiles.ForEach(File.Delete);
        }

        [TestMethod]
        public void Added_Through_The_Editor__Signs_In__Saved_Into_The_Workbook_On_Close__The_Licence_Status_Shows_None_Loaded()
        {
            var manager = OpenManager(ConnectionManagerMode.Default);
            _typedInEditor.Enqueue(Type("Demo", _erp.Url, "Demo", "admin", "admin123"));

            manager.AddConnectionCommand.Execute(null);

            _errorsShown.Should().BeEmpty();
            var row = manager.Connections.Should().ContainSingle().Subject;
            (row.ConnectionName, row.Status).Should().Be(("Demo", "Connected"));

            ((IAsyncCommand<IConnectionListViewModel>)Bound(manager, "ShowLicenseStatusCommand")).ExecuteAsync(row).GetAwaiter().GetResult();
            // The licence server (an .example name) can't be reached: the status shows the licence unloaded.
            _errorsShown.Should().ContainSingle().Which.Should().BeOfType<Talbevia.Reports.Core.Licensing.LicenseLoadException>();

            manager.CloseWindowCommand.Execute(null);
            manager.DialogResult.Should().BeTrue();
            var sheet = _host.Application.ActiveWorkbook.Worksheets.Cast<Microsoft.Office.Interop.Excel.Worksheet>().Single(w => w.Name != "Sheet1");
            ((string)sheet.Cells[2, 1].Value2, (string)sheet.Cells[2, 2].Value2, (string)sheet.Cells[2, 8].Value2).Should().Be(("Demo", _erp.Url, row.Connection.ID.ToString()));
        }

        [TestMethod]
        public void Licence_Status__A_Cached_Licence_Whose_Signature_Does_Not_Verify__Shown_Not_Active_With_Its_Modules__None_Listed_Shows_None()
        {
            var manager = OpenManager(ConnectionManagerMode.Default);
            foreach (var (url, modules) in new[] { (_erp.Url, "GL;PM"), (_erp.Url + "/Bare", null) })
            {
                // In the licence cache as the licensing server's download leaves it (one zipped file), fresh: not downloaded again.
                var file = Path.Combine(Common.Container.Resolve<IGetTalbeviaAppDataPath>().GetOrCreate(), "Licenses", License.GetLicenseFileNameFromUrl(url, false));
                _licenceFiles.Add(file);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                using (var zip = new ZipArchive(File.Create(file), ZipArchiveMode.Create))
                using (var xml = new StreamWriter(zip.CreateEntry("license.xml").Open()))
                {
                    xml.Write($"<License><Info><Licensee>Demo</Licensee><Url>{url}</Url><Properties><Property Key=\"ExpirationDate\">2099-12-31</Property>" +
                        (modules == null ? "" : $"<Property Key=\"Modules\">{modules}</Property>") + "</Properties></Info><Signature>DEADBEEF</Signature></License>");
                }

                var row = new Row { Connection = new AcumaticaConnection("Demo", url, "Demo", "admin", "admin123", ConnectionStatus.Connected) };
                ((IAsyncCommand<IConnectionListViewModel>)Bound(manager, "ShowLicenseStatusCommand")).ExecuteAsync(row).GetAwaiter().GetResult();

                _errorsShown.Should().BeEmpty();
                _messageBox.Verify(m => m.ShowOrScheduleInfo(Resources.LicenseStatusTitle, $"{Resources.LicenseStatusTitle}: {Resources.LicenseStatusExpired} \r\n{Resources.LicenseStatusModules}: {modules} " +
                    $"\r\nURL: {url} \r\n{Resources.LicenseStatusExpirationDate}: {new DateTime(2099, 12, 31).ToShortDateString()}", It.IsAny<IntPtr?>()));
            }
        }

        [TestMethod]
        public void Wrong_Password__The_Editor_Shows_Connection_Failed_With_The_Refusal__Nothing_Added()
        {
            var manager = OpenManager(ConnectionManagerMode.Default);
            _typedInEditor.Enqueue(Type("Demo", _erp.Url, "Demo", "admin", "wrong"));

            manager.AddConnectionCommand.Execute(null);

            var shown = _errorsShown.Should().ContainSingle().Subject;
            shown.Message.Should().Be(Resources.ConnectionFailed);
            shown.InnerException.ToString().Should().Contain("401");
            manager.Connections.Should().BeEmpty();
        }

        /// <summary>
        /// AutoConnect reads Left Ctrl through WPF's Keyboard, which Mono hasn't: its steps run as it runs them,
        /// the silent sign-ins side by side, then the editor in Login mode for the one that failed.
        /// </summary>
        [TestMethod]
        public void Auto_Connect_Steps__Silent_Sign_Ins_Fail_Without_A_Message__The_Prompt_Signs_In()
        {
            var demo = new AcumaticaConnection("Demo", _erp.Url, "Demo", "admin", "admin123", ConnectionStatus.Disconnected) { ID = Guid.NewGuid() };
            var second = new AcumaticaConnection("Second", _erp.Url, "Second", "jane", "expired", ConnectionStatus.Disconnected) { ID = Guid.NewGuid() };

            var signIns = new[] { demo, second }.Select(connection =>
            {
                var silent = Common.Container.Resolve<IConnectionEditViewModel>();
                silent.Mode = ConnectionEditMode.LoginSilent;
                silent.Connection = connection;
                return silent.ValidateConnectionAsync(connection);
            });
            Task.WhenAll(signIns).GetAwaiter().GetResult().Should().Equal(true, false);
            _errorsShown.Should().BeEmpty();

            _typedInEditor.Enqueue(editor => editor.ConnectCommand.ExecuteAsync(new PasswordBox("jane123")).GetAwaiter().GetResult());
            Common.Container.Resolve<IConnectionEditor>().Show(ConnectionEditMode.Login, second, new[] { "Demo", "Second" }).Should().BeTrue();
            (demo.Status, second.Status, second.Password).Should().Be((ConnectionStatus.Connected, ConnectionStatus.Connected, "jane123"));
        }

        [TestMethod]
        public void OAuth__Offered_For_The_Server_s_URL__The_Code_From_The_Sign_In_Page_Exchanged_For_A_Token__Refreshed_When_Expired__A_Code_Serves_Once()
        {
            var connection = new AcumaticaConnection { ID = Guid.NewGuid() };
            var editor = Common.Container.Resolve<IConnectionEditViewModel>();
            editor.Mode = ConnectionEditMode.AddConnection;
            editor.Connection = connection;

            // Typed in the window's order: the URL is checked for single sign-on when it is left.
            editor.ConnectionName = "Demo";
            editor.Url = _erp.Url;
            editor.Tenant = "Demo";
            _host.WaitUntil(() => editor.CanUseOAuth);
            (editor.CanUseOAuth, editor.ConnectSSOCommand.Command.CanExecute(null)).Should().Be((true, true));
            editor.Url = _erp.Url + "/other";
            _host.WaitUntil(() => !editor.CanUseOAuth);
            (editor.CanUseOAuth, editor.ConnectSSOCommand.Command.CanExecute(null)).Should().Be((false, false), "that URL doesn't answer as the server's");
            editor.Url = _erp.Url;
            _host.WaitUntil(() => editor.CanUseOAuth);

            editor.ConnectSSOCommand.ExecuteAsync(null).GetAwaiter().GetResult();

            _errorsShown.Should().BeEmpty();
            (editor.DialogResult, connection.Status).Should().Be((true, ConnectionStatus.Connected));
            var first = connection.Token;
            first.ExpiresAt.Should().BeCloseTo(DateTime.UtcNow.AddHours(1), TimeSpan.FromMinutes(1));

            // The REST session refreshes an expiring principal before its requests, for the refresh token.
            first.ExpiresAt = DateTime.UtcNow;
            Common.GetConnectionScope(connection).Context.Resolve<IRefreshOAuthPrincipal>().RefreshPrincipalIfNeeded();
            connection.Token.AccessToken.Should().NotBe(first.AccessToken);
            connection.Token.RefreshToken.Should().NotBe(first.RefreshToken);
            Common.GetConnectionScope(connection).Context.Resolve<IManageInquiry>().GetODataInquiryListAsync().GetAwaiter().GetResult().Should().NotBeEmpty();

            var principalManager = Common.GetConnectionScope(connection).Context.Resolve<IAuthorizationCodeFlowPrincipalManager>();
            Func<Task> again = () => principalManager.SetPrincipalAsync(Browser.LastCode, default);
            again.Should().ThrowAsync<TalbeviaWebException>().WithMessage("*invalid_grant*").GetAwaiter().GetResult();
        }

        [TestMethod]
        public void Recreate_Inquiries_Confirmed__The_Tenants_Missing_Inquiries_Appear_In_Its_Service_Document()
        {
            // The second tenant lacks the project inquiries.
            var connection = new AcumaticaConnection("Second", _erp.Url, "Second", "jane", "jane123", ConnectionStatus.Connected) { ID = Guid.NewGuid() };
            _confirmation.Setup(c => c.ShowConfirmationYesNo(Resources.InquiriesConfigurationPromptTitle, Resources.RecreateInquiriesConfirmation, It.IsAny<IntPtr?>()))
                .Returns(System.Windows.Forms.DialogResult.Yes);
            var manager = OpenManager(ConnectionManagerMode.Default);

            // The command's first step hands over to Excel's main thread: the stand-in's runs while the test waits.
            var run = ((IAsyncCommand<IConnectionListViewModel>)manager.RecreateInquiriesCommand).ExecuteAsync(new Row { Connection = connection });
            _host.WaitUntil(() => run.IsCompleted, 30);

            run.IsCompleted.Should().BeTrue();
            _errorsShown.Should().BeEmpty();
            _messageBox.Verify(m => m.ShowOrScheduleInfo(Resources.InquiriesConfigurationPromptTitle, Resources.CreateInquiriesCompleted, It.IsAny<IntPtr?>()));
            var inquiries = Task.Run(async () =>
            {
                await using (var inquiryManager = Common.Container.Resolve<IConnectionScopeResolver>().ResolveWithoutCaching<IManageInquiry>(connection))
                {
                    return await inquiryManager.Value.GetODataInquiryListAsync();
                }
            }).GetAwaiter().GetResult();
            inquiries.Should().Contain(new[] { "TalbeviaReportsPro-PMHistory", "TalbeviaReportsPro-PMBudget", "TalbeviaReportsPro-PMForecastDetail" });
        }

        private IConnectionManagerViewModel OpenManager(ConnectionManagerMode mode)
        {
            // As ConnectionManager.Show: the mode first, then the workbook fills the list.
            var manager = Common.Container.Resolve<IConnectionManagerViewModel>();
            manager.Mode = mode;
            manager.Workbook = _host.Application.ActiveWorkbook;
            return manager;
        }

        /// <summary>A property the window binds to that the view model's interface doesn't name, read as the binding reads it.</summary>
        private static object Bound(object viewModel, string property) => viewModel.GetType().GetProperty(property).GetValue(viewModel);

        private static Action<IConnectionEditViewModel> Type(string name, string url, string tenant, string user, string password) => editor =>
        {
            editor.ConnectionName = name;
            editor.Url = url;
            editor.Tenant = tenant;
            editor.Username = user;
            editor.ConnectCommand.ExecuteAsync(new PasswordBox(password)).GetAwaiter().GetResult();
        };

        /// <summary>
        /// ConnectionEditor.Show without its window: the view model set up as Show sets it up, then
        /// typed into and clicked as the window would be; its dialog result is Show's.
        /// </summary>
        private sealed class EditorWindow : IConnectionEditor
        {
            private readonly ILifetimeScope _scope;
            private readonly Queue<Action<IConnectionEditViewModel>> _typed;

            public EditorWindow(ILifetimeScope scope, Queue<Action<IConnectionEditViewModel>> typed) => (_scope, _typed) = (scope, typed);

            public bool IsSamePasswordForAllTenants { get; set; }

            public bool Show(ConnectionEditMode mode, AcumaticaConnection connection, IEnumerable<string> allConnectionNames)
            {
                var viewModel = _scope.Resolve<IConnectionEditViewModel>();
                viewModel.Mode = mode;
                viewModel.AllConnectionNames = allConnectionNames;
                viewModel.UseSamePasswordForAllTenants = IsSamePasswordForAllTenants;
                viewModel.Connection = connection;
                if (_typed.Count > 0)
                {
                    _typed.Dequeue()(viewModel);
                }

                IsSamePasswordForAllTenants = viewModel.UseSamePasswordForAllTenants;
                return viewModel.DialogResult == true;
            }
        }

        /// <summary>
        /// GetAuthorizationCode without a browser and OAuthHandler's pipe (Mono can't listen on it): the
        /// connection's sign-in page opened with the user's credentials, the code read from the address it
        /// sends the browser to, as GetAuthorizationCode reads the address the pipe passes on.
        /// </summary>
        private sealed class Browser : IGetAuthorizationCode
        {
            public static string LastCode;

            public async Task<string> GetCodeAsync(IAcumaticaConnection connection, CancellationToken cancellationToken)
            {
                HttpWebRequest request;
                await using (var signInPage = Common.Container.Resolve<IConnectionScopeResolver>().ResolveWithoutCaching<IGetAuthorizationCodeRetrievalUri>(connection))
                {
                    request = (HttpWebRequest)WebRequest.Create(signInPage.Value.Uri);
                }

                request.AllowAutoRedirect = false;
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("admin:admin123"));
                using (var response = (HttpWebResponse)await request.GetResponseAsync())
                {
                    response.StatusCode.Should().Be(HttpStatusCode.Found);
                    var redirect = new Flurl.Url(response.Headers[HttpResponseHeader.Location]);
                    redirect.ToString().Should().StartWith(new SsoSettings().RedirectUri);
                    return LastCode = redirect.QueryParams.FirstOrDefault("code").ToString();
                }
            }
        }

        internal sealed class Row : IConnectionListViewModel
        {
            private AcumaticaConnection _connection;

            public AcumaticaConnection Connection { get => _connection; set { _connection = value; UpdateViewModelFromConnection(); } }
            public string ConnectionName => Connection.Name;
            public string Url => Connection.Url;
            public bool IsBusy { get; set; }
            public string Status { get; set; }
            public bool CanRecreateInquiries => Connection.Status == ConnectionStatus.Connected;
            public string Icon => null;
            public string Brush => null;
            public void UpdateViewModelFromConnection() => Status = Connection.Status.ToString();
        }

        private sealed class PasswordBox : IHavePassword
        {
            public PasswordBox(string password) => Password = new NetworkCredential("", password).SecurePassword;

            public SecureString Password { get; }
        }
    }
}
