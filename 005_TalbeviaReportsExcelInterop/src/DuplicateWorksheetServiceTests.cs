/*
 * Tests that DuplicateWorksheetService copies a mocked worksheet before itself and returns what
 * IFindWorksheet yields for the parent workbook at the source's earlier index. The constructor
 * links the worksheet's Parent to a workbook mock and takes the finder from the auto-mocker, so
 * the service from Mocker.Create gets that same finder.
 */
using System;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;
using Workbook = Microsoft.Office.Interop.Excel.Workbook;
using Worksheet = Microsoft.Office.Interop.Excel.Worksheet;

#nullable disable

namespace Talbevia.Reports.ExcelInterop;

[TestClass]
public class DuplicateWorksheetServiceTests : AutoMockingTestsBase
{
    private readonly Mock<Worksheet> _sourceWorksheet;
    private readonly Mock<Workbook> _parentWorkbook;
    private readonly Mock<IFindWorksheet> _findWorksheet;
    private readonly DuplicateWorksheetService _service;

    public DuplicateWorksheetServiceTests()
    {
        _sourceWorksheet = new Mock<Worksheet>();
        _parentWorkbook = _sourceWorksheet
            .GetterReturns()
            .CastedMock<Workbook>(x => x.Parent);
           
        _findWorksheet = Mocker.Mock<IFindWorksheet>();
            
        _service = Mocker.Create<DuplicateWorksheetService>();
    }
        
    [TestMethod]
    public void Inserts_Worksheet_Right_Before_The_Current_One_And_Returns_It_By_Index_From_Parent_Workbook()
    {
        _sourceWorksheet
            .SetupGet(x => x.Index)
            .Returns(100);

        // Index 100 is read before the copy, so the finder must be asked for position 100 in the
        // parent workbook.
        var expectedResult = _findWorksheet
            .Setup(x => x.Get(_parentWorkbook.Object, 100))
            .ReturnsMock();
            
        var result = _service.DuplicateBefore(_sourceWorksheet.Object);
            
        // The service passes only the Before argument, so the omitted After parameter arrives as
        // Type.Missing and the check must name it.
        _sourceWorksheet.VerifyOnce(x => x.Copy(_sourceWorksheet.Object, Type.Missing));
            
        result.Should().BeSameAs(expectedResult.Object);
    }
}
