/*
 * Tests for UnprotectWorksheetScope against a mocked worksheet whose ProtectContents is true and
 * whose Protection getter returns a nested mock. Each test builds the scope through the mocker,
 * which has the worksheet and macro-context mocks set up in the constructor. The tests then check
 * the calls the scope makes: Unprotect on creation, a Protect that restores the stubbed flags on
 * DisposeAsync, one YieldAsync on disposal, and no such Protect call when the sheet reports no
 * protection.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    [TestClass]
    public class UnprotectWorksheetScopeTests : AutoMockingTestsBase
    {
        private readonly Mock<Protection> _protection;
        private readonly Mock<ISwitchToMacroContext> _switchToMacroContext;
        private readonly Mock<Worksheet> _worksheet;

        public UnprotectWorksheetScopeTests()
        {
            _switchToMacroContext = Mocker.Mock<ISwitchToMacroContext>();
            // Stubs YieldAsync so calls from the scope get an ImmediateAwaiter back.
            _switchToMacroContext.Setup(x => x.YieldAsync()).Returns(new ImmediateAwaiter());

            _worksheet = Mocker.Mock<Worksheet>();
            // Marks the sheet as protected by default; the last test overrides this to false to
            // cover the unprotected case.
            _worksheet.SetupGet(x => x.ProtectContents).Returns(true);

            // Keeps the nested Protection mock so individual tests can stub its Allow* flags
            // before the scope reads them.
            _protection = _worksheet.SetupGet(x => x.Protection).ReturnsMock<Protection, Worksheet>();
        }

        /// <summary>
        /// Checks the scope's state while it is still open: Unprotect must already have run exactly
        /// once, with a single-quote password.
        /// </summary>
        [TestMethod]
        public async Task Unprotects_Upon_Creation()
        {
            // Act
            await using (var unprotectSheetScope = Mocker.Create<UnprotectWorksheetScope>())
            {
                // Assert
                _worksheet.VerifyOnce(x => x.Unprotect("'"));
            }
        }

        /// <summary>
        /// Holds the same single-quote password that the first test passes inline to Unprotect.
        /// </summary>
        private const string _emptyPasswordForUnprotection = "'";

        /// <summary>
        /// All eleven Allow* flags are stubbed true, then Protect is expected in Excel's parameter
        /// order: a null password, then DrawingObjects, Contents and Scenarios true,
        /// UserInterfaceOnly Type.Missing, and the eleven Allow* arguments true to match the stubs.
        /// </summary>
        [TestMethod]
        public async Task Protects_With_Same_Protection_Parameters_Upon_Dispose()
        {
            // Customize protection flags
            _protection.SetupGet(x => x.AllowDeletingColumns).Returns(true);
            _protection.SetupGet(x => x.AllowDeletingRows).Returns(true);
            _protection.SetupGet(x => x.AllowFiltering).Returns(true);
            _protection.SetupGet(x => x.AllowFormattingCells).Returns(true);
            _protection.SetupGet(x => x.AllowFormattingColumns).Returns(true);
            _protection.SetupGet(x => x.AllowFormattingRows).Returns(true);
            _protection.SetupGet(x => x.AllowInsertingColumns).Returns(true);
            _protection.SetupGet(x => x.AllowInsertingHyperlinks).Returns(true);
            _protection.SetupGet(x => x.AllowInsertingRows).Returns(true);
            _protection.SetupGet(x => x.AllowSorting).Returns(true);
            _protection.SetupGet(x => x.AllowUsingPivotTables).Returns(true);

            // Create and dispose
            await Mocker.Create<UnprotectWorksheetScope>().DisposeAsync();

            // Assert
            _worksheet.VerifyOnce(x => x.Protect(
                    null,
                    true,
                    true,
                    true,
                    Type.Missing,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true
                ));
        }

        /// <summary>
        /// Disposal alone must call YieldAsync exactly once.
        /// </summary>
        [TestMethod]
        public async Task Switches_To_Macro_Context_Upon_Dispose()
        {
            // Create and dispose
            await Mocker.Create<UnprotectWorksheetScope>().DisposeAsync();

            // Verify that `YieldAsync()` was called
            _switchToMacroContext.VerifyOnce(x => x.YieldAsync());
        }

        /// <summary>
        /// With ProtectContents false, disposal must never call Protect with the listed argument
        /// set, a Type.Missing password followed by the flag pattern shown.
        /// </summary>
        [TestMethod]
        public async Task Does_Nothing_When_Workbook_Has_No_Protection()
        {
            // Arrange
            _worksheet.SetupGet(x => x.ProtectContents).Returns(false);

            // Act
            await Mocker.Create<UnprotectWorksheetScope>().DisposeAsync();

            // Assert
            _worksheet.Verify(x => x.Protect(
                    Type.Missing,
                    true,
                    true,
                    true,
                    Type.Missing,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true
                ), Times.Never);
        }
    }
}
