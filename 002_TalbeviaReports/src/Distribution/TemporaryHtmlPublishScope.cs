/*
 * Publishes a workbook range as a static HTML file at a given path for as long as the scope is
 * open. On dispose it removes the publish definition from the workbook. The email processing scope
 * reads the file inside such a scope.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Diagnostics.CodeAnalysis;
using Talbevia.Reports.Util.ResourceManagement;

namespace Talbevia.Reports.Distribution
{
    [ExcludeFromCodeCoverage]
    public class TemporaryHtmlPublishScope : ManagedDisposableBase, ITemporaryHtmlPublishScope
    {
        // https://docs.microsoft.com/en-us/office/vba/api/excel.publishobject

        private PublishObject _publishObject;

        public TemporaryHtmlPublishScope(Workbook workbook, Range range, string htmlFilePath)
        {
            // The range's own worksheet name and A1 address identify what to publish.
            _publishObject = workbook.PublishObjects.Add(
                XlSourceType.xlSourceRange,
                htmlFilePath,
                range.Worksheet.Name,
                range.get_Address(Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing),
                XlHtmlType.xlHtmlStatic,
                Type.Missing,
                Type.Missing
            );

            // Publishing in the constructor means the HTML file already exists when the factory
            // returns.
            _publishObject.Publish(true);
        }

        protected override void OnDispose()
        {
            // Removes only the publish entry from the workbook.
            _publishObject?.Delete();
        }
    }
}
