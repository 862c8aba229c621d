/*
 * Mock setup helpers that make a mocked Excel Workbook expose a given list of worksheets through
 * its Worksheets collection.
 */
using System.Collections;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using Moq;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.ExcelInterop.Tests.TestUtils
{
    public static class ExcelMockExtensionsForTests
    {
        public static Mock<Sheets> SetupWorksheets(this Mock<Workbook> workbook, IReadOnlyCollection<Worksheet> worksheets)
        {
            // ReturnsMock creates the Sheets mock that the Worksheets getter returns, and the
            // extension hands it back so callers can add further setups.
            var result = workbook.SetupGet(x => x.Worksheets).ReturnsMock<Sheets, Workbook>();

            result
                .As<Sheets>()
                .Setup(x => x.GetEnumerator())
                .Returns(worksheets.GetEnumerator());

            // Sheets and the non-generic IEnumerable each declare GetEnumerator, so both are set
            // up; code iterating either view then sees the same worksheets.
            result
                .As<IEnumerable>()
                .Setup(x => x.GetEnumerator())
                .Returns(worksheets.GetEnumerator());

            return result;
        }

        /// <summary>
        /// Arrays implement IReadOnlyCollection, so the cast always succeeds and the params
        /// overload reuses the collection version.
        /// </summary>
        public static Mock<Sheets> SetupWorksheets(this Mock<Workbook> workbook, params Worksheet[] worksheets) => workbook.SetupWorksheets(worksheets as IReadOnlyCollection<Worksheet>);
    }
}
