using System;
using System.Text;
using System.IO;
using System.Web;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.Filesystem;
using Talbevia.Reports.Util;
using Talbevia.Reports.Util.ResourceManagement;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.Core.Filesystem;

namespace Talbevia.Reports.Distribution
{
    /// <summary>
    /// Publishes a named range to a temporary HTML file and rewrites the item's email body as that
    /// HTML, with images referenced by content id.
    /// </summary>
    public class DistributionEmailProcessingScope : ManagedDisposableBase, IDistributionEmailProcessingScope
    {
        private static readonly string _filesDirectoryName = "distribution_files";
        private const string _filename = "distribution";

        private ITemporaryDirectoryScope _temporaryDirectoryScope;

        public DistributionEmailProcessingScope(
            Workbook workbook,
            DistributionTemplateDetail item,
            IGetApplicationRange getApplicationRange,
            Func<ITemporaryDirectoryScope> temporaryDirectoryScopeFactory,
            Func<Workbook, Range, string, ITemporaryHtmlPublishScope> temporaryHtmlPublishScopeFactory)
        {
            // When the body is not a "#name" reference, nothing is published and disposal has no
            // directory to remove.
            if (item.EmailBody == null || !item.EmailBody.StartsWith("#"))
            {
                // EmailBody must be set as a named ranges referenced to start with a #
                return;
            }
            var namedRange = item.EmailBody.Substring(1);

            var range = getApplicationRange.Get(namedRange);

            // The directory scope is created before publishing so that every generated file lives
            // under it and is removed on dispose.
            _temporaryDirectoryScope = temporaryDirectoryScopeFactory();

            var htmlFilePath = Path.Combine(
                _temporaryDirectoryScope.DirectoryPath, 
                _filename + ".htm");

            var filesDirectoryPath = Path.Combine(
                _temporaryDirectoryScope.DirectoryPath, 
                _filesDirectoryName);

            // The published HTML is read while the publish scope is still open; disposing it
            // deletes the publish object.
            using (temporaryHtmlPublishScopeFactory(workbook, range, htmlFilePath))
            {
                // The published file is read as Windows-1252 and converted, so the charset
                // declaration is rewritten to match the new encoding.
                var ansiEncoding = Encoding.GetEncoding(1252);
                var utf8Encoding = Encoding.UTF8;

                var fileBytes = File.ReadAllBytes(htmlFilePath);
                var utf8BytesFromAnsiBytes = Encoding.Convert(ansiEncoding, utf8Encoding, fileBytes);
                var utf8String = Encoding.UTF8.GetString(utf8BytesFromAnsiBytes);

                utf8String = utf8String.Replace("charset=windows-1252", "charset=utf-8");
                // remove centering html
                utf8String = utf8String.Replace("align=center x:publishsource=\"Excel\"", "x:publishsource=\"Excel\"");

                if (Directory.Exists(filesDirectoryPath))
                {
                    var filepaths = Directory.GetFiles(filesDirectoryPath);
                    // references to image files in published html files are URL-encoded, with spaces encoded as "%20":
                    // for instance "image30 - Copy.gif" -> "image30%20-%20Copy.gif"
                    // filenames in file system are not urlencoded - so we need to urlencode the filename part of the relative url 
                    // before string search in file content
                    // NOTE: results in updating the HTML published file content in the temporary file 
                    // to work in Outlook, and NOT to a potential files directory remaining 
                    // from a previous report distribution run (if the files directory exists)
                    foreach (var file in filepaths)
                    {
                        // The file name is URL-encoded and "+" is turned into "%20" to match the
                        // published links, so "a b.gif" is found as "distribution_files/a%20b.gif"
                        // and replaced with "cid:a+b.gif".
                        utf8String = utf8String.Replace(
                            $"{_filesDirectoryName}/{HttpUtility.UrlEncode(Path.GetFileName(file)).Replace("+", "%20")}", 
                            $"cid:{HttpUtility.UrlEncode(Path.GetFileName(file))}");
                    }
                    // Every file in the folder is listed as an attachment, semicolon-separated,
                    // whether or not the HTML references it.
                    item.HtmlBodyAttachments = filepaths.JoinBy(";");
                }
                
                item.EmailBody = utf8String;
            }
        }

        protected override void OnDispose()
        {
            _temporaryDirectoryScope?.Dispose();
        }
    }
}
