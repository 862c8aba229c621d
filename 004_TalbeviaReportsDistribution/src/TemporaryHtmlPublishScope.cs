/*
 * Exports a range as a static HTML file as soon as the scope is constructed. Disposing the scope
 * deletes the publish entry that was added to the workbook.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.Distribution
{
	[ExcludeFromCodeCoverage]
	public class TemporaryHtmlPublishScope : ManagedDisposableBase, ITemporaryHtmlPublishScope
	{
		private readonly Microsoft.Office.Interop.Excel.PublishObject _publishObject;

		public TemporaryHtmlPublishScope(Microsoft.Office.Interop.Excel.Workbook workbook, Microsoft.Office.Interop.Excel.Range range, string htmlFilePath)
		{
			// The source is the range's own sheet name plus its A1-style address.
			_publishObject = workbook.PublishObjects.Add(Microsoft.Office.Interop.Excel.XlSourceType.xlSourceRange, htmlFilePath,range.Worksheet.Name,
				range.Address[Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing],
				Microsoft.Office.Interop.Excel.XlHtmlType.xlHtmlStatic);
			// Passing true asks Excel to create the file, replacing one already at the path.
			_publishObject.Publish(true);
		}

		protected override void OnDispose()
		{
			_publishObject?.Delete();
		}
	}
}
