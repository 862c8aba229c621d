using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using Talbevia.Reports.Core.Filesystem;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop;

namespace Talbevia.Reports.Distribution
{
	public class DistributionEmailProcessingScope : ManagedDisposableBase, IDistributionEmailProcessingScope
	{
		private const string _filename = "distribution";
		private readonly ITemporaryDirectoryScope _temporaryDirectoryScope;

		public DistributionEmailProcessingScope(
			Microsoft.Office.Interop.Excel.Workbook workbook,
			DistributionTemplateDetail item,
			IGetApplicationRange getApplicationRange,
			Func<ITemporaryDirectoryScope> temporaryDirectoryScopeFactory,
			Func<Microsoft.Office.Interop.Excel.Workbook, Microsoft.Office.Interop.Excel.Range, string, ITemporaryHtmlPublishScope> temporaryHtmlPublishScopeFactory)
		{
			// Only a body written as "#RangeName" is published from the workbook. Any other body
			// is left untouched, and no temporary directory is created for it, so OnDispose sees
			// null.
			if (item.EmailBody == null || !item.EmailBody.StartsWith("#", StringComparison.InvariantCulture))
			{
				// No email body specified, or the body is not referencing a range in the workbook, so we don't need to do anything.
				return;
			}

			var rangeName = item.EmailBody.Substring(1);
			var range = getApplicationRange.Get(rangeName);

			_temporaryDirectoryScope = temporaryDirectoryScopeFactory();

			// We export the HTML to a file instead of passing the array directly to preserve the header info,
			// which includes the headers for the images to be rendered in the body.
			var htmlPublishFilePath = Path.Combine(_temporaryDirectoryScope.DirectoryPath, $"{_filename}.htm");

			using (temporaryHtmlPublishScopeFactory(workbook, range, htmlPublishFilePath))
			{
				// For some reason Excel encodes dashes as invalid characters. Below is to fix this.
				Encoding enc1252 = Encoding.GetEncoding(1252);
				Encoding encUtf8 = Encoding.UTF8;

				var getBytesInWin1252 = File.ReadAllBytes(htmlPublishFilePath);
				var convertBytesToUtf8 = Encoding.Convert(enc1252, encUtf8, getBytesInWin1252);
				var fixInvalidChars = Encoding.UTF8.GetString(convertBytesToUtf8);
				fixInvalidChars = fixInvalidChars.Replace("charset=windows-1252", "charset=utf-8");

				// Remove the centering Excel applies to the published block.
				fixInvalidChars = fixInvalidChars.Replace("align=center x:publishsource=\"Excel\"", "x:publishsource=\"Excel\"").Replace("align=center\r\nx:publishsource=\"Excel\"", "x:publishsource=\"Excel\"");

				// Get the HTML using the file.
				var bod = fixInvalidChars;

				// The image folder Excel writes next to the .htm contains filelist.xml. More than
				// one match is skipped as well as none.
				string[] filelistArray = Directory.GetFiles(_temporaryDirectoryScope.DirectoryPath, "filelist.xml", SearchOption.AllDirectories);

				if (filelistArray.Length == 1) // This is the case normally; if we didn't have any embedded images, the file would not have been exported, so we skip this part.
				{
					var directory = Path.GetDirectoryName(filelistArray[0]); // Get the directory of the "filelist.xml" file.
					var folderName = new DirectoryInfo(directory).Name; // Get the folder name in the directory.
					var files = Directory.GetFiles(directory); // Get the files in this folder.

					// Update the src of the images to point to the attachment cid instead of the sub folder from the Excel export.
					foreach (var file in files)
					{
						// Excel's src uses %20 for spaces, while UrlEncode gives "+". The
						// replacement therefore matches on %20, and the cid keeps the plain
						// UrlEncode form that the sender sets as the content id.
						bod = bod.Replace($"{folderName}/{HttpUtility.UrlEncode(Path.GetFileName(file)).Replace("+", "%20")}", $"cid:{HttpUtility.UrlEncode(Path.GetFileName(file))}");
					}

					// Every file in the folder is listed, filelist.xml included, and the sender
					// attaches each one.
					item.HtmlBodyAttachments = files.JoinBy(";");
				}

				item.EmailBody = bod;
			}
		}

		/// <summary>
		/// The directory holding the published HTML and images lives until disposal, so the sender
		/// must attach the files before this scope is disposed.
		/// </summary>
		protected override void OnDispose() => _temporaryDirectoryScope?.Dispose();
	}
}
