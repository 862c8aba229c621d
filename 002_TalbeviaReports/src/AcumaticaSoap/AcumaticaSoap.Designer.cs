using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.AcumaticaSoap {
    using System;
    using System.ServiceModel;
    using System.Threading.Tasks;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.acumatica.com/untyped/", ConfigurationName="AcumaticaSoap.ScreenSoap")]
    public interface ScreenSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/Clear", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void Clear(string screenID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/Clear", ReplyAction="*")]
        System.Threading.Tasks.Task ClearAsync(string screenID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/GetProcessStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Filter[]))]
        Talbevia.Reports.AcumaticaSoap.ProcessResult GetProcessStatus(string screenID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/GetProcessStatus", ReplyAction="*")]
        System.Threading.Tasks.Task<Talbevia.Reports.AcumaticaSoap.ProcessResult> GetProcessStatusAsync(string screenID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/GetScenario", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Filter[]))]
        Talbevia.Reports.AcumaticaSoap.Command[] GetScenario(string scenario);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/GetScenario", ReplyAction="*")]
        System.Threading.Tasks.Task<Talbevia.Reports.AcumaticaSoap.Command[]> GetScenarioAsync(string scenario);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/GetSchema", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Filter[]))]
        Talbevia.Reports.AcumaticaSoap.Content GetSchema(string screenID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/GetSchema", ReplyAction="*")]
        System.Threading.Tasks.Task<Talbevia.Reports.AcumaticaSoap.Content> GetSchemaAsync(string screenID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/SetSchema", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Filter[]))]
        void SetSchema(string screenID, Talbevia.Reports.AcumaticaSoap.Content schema);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/SetSchema", ReplyAction="*")]
        System.Threading.Tasks.Task SetSchemaAsync(string screenID, Talbevia.Reports.AcumaticaSoap.Content schema);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/Export", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Filter[]))]
        Talbevia.Reports.AcumaticaSoap.ExportResponse Export(Talbevia.Reports.AcumaticaSoap.ExportRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/Export", ReplyAction="*")]
        System.Threading.Tasks.Task<Talbevia.Reports.AcumaticaSoap.ExportResponse> ExportAsync(Talbevia.Reports.AcumaticaSoap.ExportRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/Import", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Filter[]))]
        Talbevia.Reports.AcumaticaSoap.ImportResponse Import(Talbevia.Reports.AcumaticaSoap.ImportRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/Import", ReplyAction="*")]
        System.Threading.Tasks.Task<Talbevia.Reports.AcumaticaSoap.ImportResponse> ImportAsync(Talbevia.Reports.AcumaticaSoap.ImportRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/Submit", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Filter[]))]
        Talbevia.Reports.AcumaticaSoap.Content[] Submit(string screenID, Talbevia.Reports.AcumaticaSoap.Command[] commands);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/Submit", ReplyAction="*")]
        System.Threading.Tasks.Task<Talbevia.Reports.AcumaticaSoap.Content[]> SubmitAsync(string screenID, Talbevia.Reports.AcumaticaSoap.Command[] commands);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/Login", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Filter[]))]
        Talbevia.Reports.AcumaticaSoap.LoginResult Login(string name, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/Login", ReplyAction="*")]
        System.Threading.Tasks.Task<Talbevia.Reports.AcumaticaSoap.LoginResult> LoginAsync(string name, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/Logout", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Filter[]))]
        void Logout();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/Logout", ReplyAction="*")]
        System.Threading.Tasks.Task LogoutAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/SetBusinessDate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Filter[]))]
        void SetBusinessDate(System.DateTime date);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/SetBusinessDate", ReplyAction="*")]
        System.Threading.Tasks.Task SetBusinessDateAsync(System.DateTime date);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/SetLocaleName", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Filter[]))]
        void SetLocaleName(string localeName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/SetLocaleName", ReplyAction="*")]
        System.Threading.Tasks.Task SetLocaleNameAsync(string localeName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/SetSchemaMode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Filter[]))]
        void SetSchemaMode(Talbevia.Reports.AcumaticaSoap.SchemaMode mode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.acumatica.com/untyped/SetSchemaMode", ReplyAction="*")]
        System.Threading.Tasks.Task SetSchemaModeAsync(Talbevia.Reports.AcumaticaSoap.SchemaMode mode);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.acumatica.com/untyped/")]
    public enum ElementTypes {
        
        String,
        
        AsciiString,
        
        StringSelector,
        
        ExplicitSelector,
        
        Number,
        
        Option,
        
        WideOption,
        
        Calendar,
        
        Action,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.acumatica.com/untyped/")]
    public enum ErrorCode {
        
        OK,
        
        INVALID_CREDENTIALS,
        
        INTERNAL_ERROR,

        INVALID_API_VERSION
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.acumatica.com/untyped/")]
    public enum FilterCondition {
        
        Equals,
        
        NotEqual,
        
        Greater,
        
        GreaterOrEqual,
        
        Less,
        
        LessOrEqual,
        
        Contain,
        
        StartsWith,
        
        EndsWith,
        
        NotContain,
        
        Between,
        
        IsNull,
        
        IsNotNull,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.acumatica.com/untyped/")]
    public enum FilterOperator {
        
        And,
        
        Or,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.acumatica.com/untyped/")]
    public enum PXSpecialButtonType {
        
        Default,
        
        Save,
        
        SaveNotClose,
        
        Cancel,
        
        Refresh,
        
        Report,
        
        First,
        
        Next,
        
        Prev,
        
        Last,
        
        Insert,
        
        Delete,
        
        Approve,
        
        ApproveAll,
        
        Process,
        
        ProcessAll,
        
        EditDetail,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.acumatica.com/untyped/")]
    public enum ProcessStatus {
        
        NotExists,
        
        InProcess,
        
        Completed,
        
        Aborted,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.acumatica.com/untyped/")]
    public enum SchemaMode {
        
        Basic,
        
        Detailed,
        
        DetailedWithHidden,
    }
}
