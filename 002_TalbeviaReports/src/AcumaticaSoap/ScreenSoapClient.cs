namespace Talbevia.Reports.AcumaticaSoap {
    using System.Threading.Tasks;
    
    
    /// <summary>
    /// Client of the screen-based SOAP service. Each call goes out as its synchronous operation;
    /// the *Async members run that call on the thread pool, because Mono's WCF client sends a
    /// Task-returning contract method as an operation of its own name ("LoginAsync") instead of
    /// the service's operation.
    /// </summary>
    public class ScreenSoapClient : System.ServiceModel.ClientBase<ScreenSoap>, ScreenSoap {
        
        public ScreenSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void Clear(string screenID) {
            this.Channel.Clear(screenID);
        }
        
        public Task ClearAsync(string screenID) {
            return Task.Run(() => this.Channel.Clear(screenID));
        }
        
        public Talbevia.Reports.AcumaticaSoap.ProcessResult GetProcessStatus(string screenID) {
            return this.Channel.GetProcessStatus(screenID);
        }
        
        public Task<Talbevia.Reports.AcumaticaSoap.ProcessResult> GetProcessStatusAsync(string screenID) {
            return Task.Run(() => this.Channel.GetProcessStatus(screenID));
        }
        
        public Talbevia.Reports.AcumaticaSoap.Command[] GetScenario(string scenario) {
            return this.Channel.GetScenario(scenario);
        }
        
        public Task<Talbevia.Reports.AcumaticaSoap.Command[]> GetScenarioAsync(string scenario) {
            return Task.Run(() => this.Channel.GetScenario(scenario));
        }
        
        public Talbevia.Reports.AcumaticaSoap.Content GetSchema(string screenID) {
            return this.Channel.GetSchema(screenID);
        }
        
        public Task<Talbevia.Reports.AcumaticaSoap.Content> GetSchemaAsync(string screenID) {
            return Task.Run(() => this.Channel.GetSchema(screenID));
        }
        
        public void SetSchema(string screenID, Talbevia.Reports.AcumaticaSoap.Content schema) {
            this.Channel.SetSchema(screenID, schema);
        }
        
        public Task SetSchemaAsync(string screenID, Talbevia.Reports.AcumaticaSoap.Content schema) {
            return Task.Run(() => this.Channel.SetSchema(screenID, schema));
        }
        
        public Talbevia.Reports.AcumaticaSoap.ExportResponse Export(Talbevia.Reports.AcumaticaSoap.ExportRequest request) {
            return this.Channel.Export(request);
        }
        
        public Task<Talbevia.Reports.AcumaticaSoap.ExportResponse> ExportAsync(Talbevia.Reports.AcumaticaSoap.ExportRequest request) {
            return Task.Run(() => this.Channel.Export(request));
        }
        
        public Talbevia.Reports.AcumaticaSoap.ImportResponse Import(Talbevia.Reports.AcumaticaSoap.ImportRequest request) {
            return this.Channel.Import(request);
        }
        
        public Task<Talbevia.Reports.AcumaticaSoap.ImportResponse> ImportAsync(Talbevia.Reports.AcumaticaSoap.ImportRequest request) {
            return Task.Run(() => this.Channel.Import(request));
        }
        
        public Talbevia.Reports.AcumaticaSoap.Content[] Submit(string screenID, Talbevia.Reports.AcumaticaSoap.Command[] commands) {
            return this.Channel.Submit(screenID, commands);
        }
        
        public Task<Talbevia.Reports.AcumaticaSoap.Content[]> SubmitAsync(string screenID, Talbevia.Reports.AcumaticaSoap.Command[] commands) {
            return Task.Run(() => this.Channel.Submit(screenID, commands));
        }
        
        public Talbevia.Reports.AcumaticaSoap.LoginResult Login(string name, string password) {
            return this.Channel.Login(name, password);
        }
        
        public Task<Talbevia.Reports.AcumaticaSoap.LoginResult> LoginAsync(string name, string password) {
            return Task.Run(() => this.Channel.Login(name, password));
        }
        
        public void Logout() {
            this.Channel.Logout();
        }
        
        public Task LogoutAsync() {
            return Task.Run(() => this.Channel.Logout());
        }
        
        public void SetBusinessDate(System.DateTime date) {
            this.Channel.SetBusinessDate(date);
        }
        
        public Task SetBusinessDateAsync(System.DateTime date) {
            return Task.Run(() => this.Channel.SetBusinessDate(date));
        }
        
        public void SetLocaleName(string localeName) {
            this.Channel.SetLocaleName(localeName);
        }
        
        public Task SetLocaleNameAsync(string localeName) {
            return Task.Run(() => this.Channel.SetLocaleName(localeName));
        }
        
        public void SetSchemaMode(Talbevia.Reports.AcumaticaSoap.SchemaMode mode) {
            this.Channel.SetSchemaMode(mode);
        }
        
        public Task SetSchemaModeAsync(Talbevia.Reports.AcumaticaSoap.SchemaMode mode) {
            return Task.Run(() => this.Channel.SetSchemaMode(mode));
        }
    }
}
