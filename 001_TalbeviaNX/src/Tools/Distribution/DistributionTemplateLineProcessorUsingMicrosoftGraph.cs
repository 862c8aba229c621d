/*
 * Builds a Microsoft Graph mail message from a distribution template, then saves it as a draft or
 * sends it for the signed-in user. SendOrSaveEmailAsync creates a client from the supplied access
 * token and fills in the template's subject, recipients and HTML body. It attaches the report and
 * any extra or inline files through AddAttachment, which reads each file fully into memory.
 * Finally it picks the delivery path by comparing the option with resource strings.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.Graph.Me.SendMail;
using Microsoft.Graph.Models;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Distribution;

namespace Talbevia.NX.Tools.Distribution
{
    public class DistributionTemplateLineProcessorUsingMicrosoftGraph
    {
        public async Task SendOrSaveEmailAsync(string microsoftGraphAccessToken, DistributionTemplateDetail templateDetail, string reportPath, string reportDisplayName, string mailSendingOption)
        {
            // A new client is built on every call, authenticated only by the caller's token.
            var graphClient = new GraphServiceClient(new MicrosoftGraphCustomAuthenticationProvider(microsoftGraphAccessToken));

            var message = new Message
            {
                Subject = templateDetail.EmailSubject,
                ToRecipients = templateDetail.EmailTo.Split(';').Select(email => email.Trim()).Where(email => email.Length > 0).Select(email => new Recipient
                {
                    EmailAddress = new EmailAddress
                    {
                        Address = email
                    }
                }).ToList(),
                Body = new ItemBody
                {
                    ContentType = BodyType.Html,
                    Content = templateDetail.EmailBody
                },
                Attachments = new List<Attachment>()
            };

            // The report is attached only when a path is given, under reportDisplayName if that is
            // not null.
            if (!string.IsNullOrEmpty(reportPath))
            {
                AddAttachment(message, reportPath, reportDisplayName);
            }

            if (!string.IsNullOrWhiteSpace(templateDetail.EmailAttachments))
            {
                // Email attachments may be separated by semicolon.
                var emailAttachments = templateDetail.EmailAttachments.Split(';');
                // Each piece is used as a file path exactly as split, without trimming.
                foreach (var emailAttachment in emailAttachments)
                {
                    AddAttachment(message, emailAttachment);
                }
            }

            if (!string.IsNullOrWhiteSpace(templateDetail.HtmlBodyAttachments))
            {
                // Inline Attachments may be separated by semicolon.
                var inlineAttachments = templateDetail.HtmlBodyAttachments.Split(';');
                foreach (var inlineAttachment in inlineAttachments)
                {
                    // Inline files get a content id, which lets the HTML body refer to them.
                    AddAttachment(message, inlineAttachment, isInlineAttachment: true);
                }
            }

            // The option is matched by string equality, and the first matching branch decides the
            // delivery; any unmatched value reaches the exception at the end.
            if (mailSendingOption == Resources.DistributionDeliverySaveDraft)
            {
                // Save the message to the Drafts folder
                await graphClient.Me.Messages.PostAsync(message);
            }
            else if (mailSendingOption == Resources.DistributionDeliveryOpenDraft)
            {
                // As stated here:
                // https://learn.microsoft.com/en-us/graph/api/user-post-sendmail?view=graph-rest-1.0#example-7-open-draft-email-with-outlook
                // Opening emails in Outlook in draft mode requires using the Outlook API, not the Microsoft Graph API.
                throw new System.NotSupportedException("Opening a draft for editing in Outlook is not supported by Microsoft Graph.");
            }
            else if (mailSendingOption == Resources.DistributionDeliverySendImmediately)
            {
                // SaveToSentItems keeps a copy of the sent message in the user's Sent Items
                // folder.
                var sendMailPostRequestBody = new SendMailPostRequestBody
                {
                    Message = message,
                    SaveToSentItems = true,
                };

                // Send the email
                await graphClient.Me.SendMail.PostAsync(sendMailPostRequestBody);
            }
            else
            {
                throw new InvalidEmailDeliveryOptionException(mailSendingOption);
            }
        }

        /// <summary>
        /// Reads the whole file at once, so a missing or unreadable path throws and aborts the
        /// whole send. The name falls back to the file name, and the MIME type is inferred from the
        /// extension.
        /// </summary>
        private static void AddAttachment(Message message, string attachmentFilePath, string attachmentName = null, bool isInlineAttachment = false)
        {
            var attachment = new FileAttachment
            {
                OdataType = "#microsoft.graph.fileAttachment",
                Name = attachmentName ?? Path.GetFileName(attachmentFilePath),
                ContentType = System.Web.MimeMapping.GetMimeMapping(attachmentFilePath),
                ContentBytes = File.ReadAllBytes(attachmentFilePath)
            };

            if (isInlineAttachment)
            {
                // For logo.png the content id becomes "logo", so the body can reference it as
                // cid:logo.
                attachment.ContentId = Path.GetFileNameWithoutExtension(attachmentFilePath);
            }

            message.Attachments.Add(attachment);
        }
    }
}
