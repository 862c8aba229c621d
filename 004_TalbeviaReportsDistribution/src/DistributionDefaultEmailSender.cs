/*
 * Builds an Outlook mail item from a distribution template detail and attaches the report file and
 * any listed attachments. It then sets the HTML body and saves, displays or sends the message
 * according to the chosen delivery option. Attachments used inside the HTML body get a content ID
 * equal to their URL-encoded file name.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Web;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.ExcelInterop.OutlookInterop;
using Microsoft.Office.Interop.Outlook;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace Talbevia.Reports.Distribution
{
	public partial class DistributionDefaultEmailSender : IDistributionEmailSender
	{
		/// <summary>
		/// MAPI property that sets an attachment's content ID, which an image src of the form
		/// cid:name refers to.
		/// </summary>
		private const string _prAttachContentID = "http://schemas.microsoft.com/mapi/proptag/0x3712001F";

		public DistributionDefaultEmailSender(IGetOutlookApplication getOutlookApplication)
		{
			_getOutlookApplication = getOutlookApplication;
		}

		public Task ProcessAsync(DistributionTemplateDetail templateDetail, string reportPath, string reportDisplayName, string mailSendingOption)
		{
			Application outlook = _getOutlookApplication.Application;

			MailItem oMsg = (MailItem)outlook.CreateItem(OlItemType.olMailItem);
			oMsg.Subject = templateDetail.EmailSubject;
			oMsg.To = templateDetail.EmailTo;

			// File specified; attach it.
			if (!string.IsNullOrEmpty(reportPath))
			{
				oMsg.Attachments.Add(reportPath, OlAttachmentType.olByValue, 1, reportDisplayName);
			}

			// Attachments specified; attach them.
			if (!string.IsNullOrWhiteSpace(templateDetail.EmailAttachments))
			{
				// Both attachment lists are semicolon-separated file paths, and each path is added
				// as a copy of the file.
				string[] attachments = templateDetail.EmailAttachments.Split(';');
				foreach (string att in attachments)
				{
					oMsg.Attachments.Add(att, OlAttachmentType.olByValue, 1, Type.Missing);
				}
			}

			// Attachments specified; attach them.
			if (!string.IsNullOrWhiteSpace(templateDetail.HtmlBodyAttachments))
			{
				string[] attachments = templateDetail.HtmlBodyAttachments.Split(';');
				foreach (string att in attachments)
				{
					var attachment = oMsg.Attachments.Add(
					  att,
					  Microsoft.Office.Interop.Outlook.OlAttachmentType.olByValue,
					  0,
					  Type.Missing);

					attachment.PropertyAccessor.SetProperty(_prAttachContentID, HttpUtility.UrlEncode(Path.GetFileName(att))); // Images are used in the body of the email; therefore we need to set the content id to the same content id that was set in the image src.
				}
			}

			oMsg.BodyFormat = OlBodyFormat.olFormatHTML;
			oMsg.HTMLBody = templateDetail.EmailBody;

			// The option is compared with localized resource strings. Any other value throws after
			// the message has already been filled in.
			if (mailSendingOption == Resources.DistributionDeliverySaveDraft)
			{
				oMsg.Close(OlInspectorClose.olSave);
			}
			else if (mailSendingOption == Resources.DistributionDeliveryOpenDraft)
			{
				oMsg.Display(false);
			}
			else if (mailSendingOption == Resources.DistributionDeliverySendImmediately)
			{
				oMsg.Send();
			}
			else
			{
				throw new InvalidEmailDeliveryOptionException(mailSendingOption);
			}

			// All Outlook calls finish synchronously, so a completed task is returned.
			return Task.CompletedTask;
		}
	}
}
