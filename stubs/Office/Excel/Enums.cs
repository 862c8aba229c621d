// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlAutoFilterOperator
    {
        xlAnd = 1,
        xlOr = 2,
        xlTop10Items = 3,
        xlBottom10Items = 4,
        xlTop10Percent = 5,
        xlBottom10Percent = 6,
        xlFilterValues = 7,
        xlFilterCellColor = 8,
        xlFilterFontColor = 9,
        xlFilterIcon = 10,
        xlFilterDynamic = 11,
        xlFilterNoFill = 12,
        xlFilterAutomaticFontColor = 13,
        xlFilterNoIcon = 14
    }

    public enum XlCalculation
    {
        xlCalculationAutomatic = -4105,
        xlCalculationManual = -4135,
        xlCalculationSemiautomatic = 2
    }

    public enum XlCalculationState
    {
        xlDone = 0,
        xlCalculating = 1,
        xlPending = 2
    }

    public enum XlDVAlertStyle
    {
        xlValidAlertStop = 1,
        xlValidAlertWarning = 2,
        xlValidAlertInformation = 3
    }

    public enum XlDVType
    {
        xlValidateInputOnly = 0,
        xlValidateWholeNumber = 1,
        xlValidateDecimal = 2,
        xlValidateList = 3,
        xlValidateDate = 4,
        xlValidateTime = 5,
        xlValidateTextLength = 6,
        xlValidateCustom = 7
    }

    /// <summary>Only the formats the add-in names; Excel knows many more.</summary>
    public enum XlFileFormat
    {
        xlWorkbookNormal = -4143,
        xlExcel12 = 50,
        xlOpenXMLWorkbook = 51,
        xlOpenXMLWorkbookMacroEnabled = 52
    }

    public enum XlFormatConditionOperator
    {
        xlBetween = 1,
        xlNotBetween = 2,
        xlEqual = 3,
        xlNotEqual = 4,
        xlGreater = 5,
        xlLess = 6,
        xlGreaterEqual = 7,
        xlLessEqual = 8
    }

    public enum XlHAlign
    {
        xlHAlignGeneral = 1,
        xlHAlignFill = 5,
        xlHAlignCenterAcrossSelection = 7,
        xlHAlignDistributed = -4117,
        xlHAlignJustify = -4130,
        xlHAlignLeft = -4131,
        xlHAlignCenter = -4108,
        xlHAlignRight = -4152
    }

    public enum XlLinkType
    {
        xlLinkTypeExcelLinks = 1,
        xlLinkTypeOLELinks = 2
    }

    public enum XlListObjectSourceType
    {
        xlSrcExternal = 0,
        xlSrcRange = 1,
        xlSrcXml = 2,
        xlSrcQuery = 3,
        xlSrcModel = 4
    }

    public enum XlMousePointer
    {
        xlDefault = -4143,
        xlNorthwestArrow = 1,
        xlWait = 2,
        xlIBeam = 3
    }

    /// <summary>Only the patterns the add-in names.</summary>
    public enum XlPattern
    {
        xlPatternAutomatic = -4105,
        xlPatternNone = -4142,
        xlPatternSolid = 1
    }

    public enum XlPivotTableSourceType
    {
        xlPivotTable = -4148,
        xlDatabase = 1,
        xlExternal = 2,
        xlConsolidation = 3,
        xlScenario = 4
    }

    public enum XlProtectedViewCloseReason
    {
        xlProtectedViewCloseNormal = 0,
        xlProtectedViewCloseEdit = 1,
        xlProtectedViewCloseForced = 2
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1,
        xlShared = 2,
        xlExclusive = 3
    }

    public enum XlSearchDirection
    {
        xlNext = 1,
        xlPrevious = 2
    }

    public enum XlThemeColor
    {
        xlThemeColorDark1 = 1,
        xlThemeColorLight1 = 2,
        xlThemeColorDark2 = 3,
        xlThemeColorLight2 = 4,
        xlThemeColorAccent1 = 5,
        xlThemeColorAccent2 = 6,
        xlThemeColorAccent3 = 7,
        xlThemeColorAccent4 = 8,
        xlThemeColorAccent5 = 9,
        xlThemeColorAccent6 = 10,
        xlThemeColorHyperlink = 11,
        xlThemeColorFollowedHyperlink = 12
    }

    public enum XlXmlExportResult
    {
        xlXmlExportSuccess = 0,
        xlXmlExportValidationFailed = 1
    }

    public enum XlXmlImportResult
    {
        xlXmlImportSuccess = 0,
        xlXmlImportElementsTruncated = 1,
        xlXmlImportValidationFailed = 2
    }

    public enum XlBordersIndex
    {
        xlDiagonalDown = 5,
        xlDiagonalUp = 6,
        xlEdgeLeft = 7,
        xlEdgeTop = 8,
        xlEdgeBottom = 9,
        xlEdgeRight = 10,
        xlInsideVertical = 11,
        xlInsideHorizontal = 12
    }

    public enum XlUnderlineStyle
    {
        xlUnderlineStyleNone = -4142,
        xlUnderlineStyleSingle = 2,
        xlUnderlineStyleDouble = -4119,
        xlUnderlineStyleSingleAccounting = 4,
        xlUnderlineStyleDoubleAccounting = 5
    }

    /// <summary>Excel's general constants; the add-in uses the alignment ones.</summary>
    public enum XlConstants
    {
        xlRight = -4152
    }
}
