// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Outlook
{
    public partial interface _Application
    {
        object CreateItem(OlItemType ItemType);
    }

    public interface MailItem
    {
        string Subject { get; set; }

        string To { get; set; }

        Attachments Attachments { get; }

        OlBodyFormat BodyFormat { get; set; }

        string HTMLBody { get; set; }

        void Close(OlInspectorClose SaveMode);

        void Display(object Modal);

        void Send();
    }

    public interface Attachments
    {
        Attachment Add(object Source, object Type, object Position, object DisplayName);
    }

    public interface Attachment
    {
        PropertyAccessor PropertyAccessor { get; }
    }

    public interface PropertyAccessor
    {
        void SetProperty(string SchemaName, object Value);
    }

    public enum OlItemType
    {
        olMailItem = 0
    }

    public enum OlAttachmentType
    {
        olByValue = 1,
        olByReference = 4,
        olEmbeddeditem = 5,
        olOLE = 6
    }

    public enum OlBodyFormat
    {
        olFormatUnspecified = 0,
        olFormatPlain = 1,
        olFormatHTML = 2,
        olFormatRichText = 3
    }

    public enum OlInspectorClose
    {
        olSave = 0,
        olDiscard = 1,
        olPromptForSave = 2
    }
}
