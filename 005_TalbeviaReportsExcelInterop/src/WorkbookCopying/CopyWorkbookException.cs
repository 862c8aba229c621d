/*
 * Reports a failure while copying a named workbook, formatting the name into a resource message
 * and keeping the underlying exception as the inner cause.
 */
using System;
using System.Runtime.Serialization;

using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
	[Serializable]
	public class CopyWorkbookException : TalbeviaException
	{
		public CopyWorkbookException(string workbookName, Exception innerException)
			: base(Talbevia.Reports.Core.Properties.Resources.ErrorWhileCopyingWorkbookP0.Format(workbookName), innerException)
		{ }

		/// <summary>
		/// Rebuilds the exception from serialized data, which the Serializable attribute relies on.
		/// </summary>
		protected CopyWorkbookException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}
}
