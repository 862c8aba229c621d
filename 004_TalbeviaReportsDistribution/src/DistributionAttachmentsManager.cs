/*
 * Reads and deletes the distribution attachments that a workbook stores as custom XML parts in one
 * namespace. Each part holds a single element whose attributes describe the attachment and whose
 * text is its Base64 content. Reading first builds every attachment, then copies content from a
 * non-reference attachment to each reference attachment with the same guid, and finally groups the
 * attachments by worksheet. Both public methods switch to the macro context before touching the
 * workbook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.Office.Core;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.Distribution
{
	public class DistributionAttachmentsManager : IDistributionAttachmentsManager
	{
		private readonly ISwitchToMacroContext _switchToMacroContext;

		private readonly string _attachmentsNamespace = "https://app.reporting.example/namespaces/attachments";

		public DistributionAttachmentsManager(ISwitchToMacroContext switchToMacroContext)
		{
			_switchToMacroContext = switchToMacroContext;
		}

		public async Task<IReadOnlyDictionary<string, IReadOnlyCollection<DistributionAttachment>>> GetAttachmentsByWorksheetNameAsync(Workbook workbook)
		{
			await _switchToMacroContext.YieldAsync();

			var attachments = GetAttachmentParts(workbook)
				.Select(attachmentXmlPart =>
				{
					var xmlDocument = new XmlDocument();
					xmlDocument.LoadXml(attachmentXmlPart.XML);
					return xmlDocument.DocumentElement;
				})
				.Where(node => node != null)
				.Select(node => new DistributionAttachment(
					node.Attributes["attachmentGuid"].Value,
					ParseBooleanValue(node.Attributes["isReference"].Value),
					ParseOptionalIntValue(node.Attributes["cellRowIndex"]?.Value),
					ParseOptionalIntValue(node.Attributes["cellColumnIndex"]?.Value),
					node.Attributes["attachmentName"].Value,
					node.Attributes["attachmentType"].Value,
					node.Attributes["worksheetName"].Value,
					node.Attributes["attachmentCaption"]?.Value,
					Convert.FromBase64String(node.InnerText)
				))
				.ToArray();

			var attachmentsWithContent = GetAttachmentsWithContent(attachments);

			// Must run after all attachments are built, since a reference may point to a guid
			// whose source part comes later in the workbook.
			SetMissingContentForReferenceAttachments(attachments, attachmentsWithContent);

			// Within each sheet, attachments sort by row and then by column; a missing index sorts
			// before any number.
			var result = attachments
				.GroupBy(attachment => attachment.WorksheetName)
				.ToDictionary(
					group => group.Key,
					group => group
						.OrderBy(x => x.CellRowIndex)
						.ThenBy(x => x.CellColumnIndex)
						.ToArray() as IReadOnlyCollection<DistributionAttachment>
				);

			return result;
		}

		private static void SetMissingContentForReferenceAttachments(IReadOnlyCollection<DistributionAttachment> allAttachments, IReadOnlyDictionary<string, DistributionAttachment> attachmentsWithContent)
		{
			foreach (var attachment in allAttachments.Where(attachment => attachment.IsReference))
			{
				if (!attachmentsWithContent.TryGetValue(attachment.Guid, out var relatedContentAttachment))
				{
					throw new ImpossibleExecutionFlowException("The attachment is referencing a nonexistent source");
				}

				attachment.Content = relatedContentAttachment.Content;
			}
		}

		private static IReadOnlyDictionary<string, DistributionAttachment> GetAttachmentsWithContent(IReadOnlyCollection<DistributionAttachment> allAttachments)
		{
			return allAttachments
				.Where(attachment => !attachment.IsReference)
				.GroupBy(attachment => attachment.Guid)
				.ToDictionary(group => group.Key, group => group.First());
		}

		public async Task DeleteAllAttachmentsAsync(Workbook workbook)
		{
			await _switchToMacroContext.YieldAsync();

			foreach (var attachmentXmlPart in GetAttachmentParts(workbook))
			{
				attachmentXmlPart.Delete();
			}
		}

		private IEnumerable<CustomXMLPart> GetAttachmentParts(Workbook workbook) => workbook.CustomXMLParts.SelectByNamespace(_attachmentsNamespace).Cast<CustomXMLPart>();

		/// <summary>
		/// Any casing of 'true' gives true; every other value gives false.
		/// </summary>
		private static bool ParseBooleanValue(string value) => value.ToLower() == "true";

		private static int? ParseOptionalIntValue(string value)
		{
			// A missing attribute passes null, which TryParse rejects, so absent or non-numeric
			// indexes become null.
			return int.TryParse(value, out var intValue)
				? intValue
				: (int?)null;
		}
	}
}
