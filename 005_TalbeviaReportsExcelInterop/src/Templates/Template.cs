/*
 * Builds an Excel worksheet template from the TemplateFieldAttribute markings on the properties of
 * a header row type and a detail row type, checks that a sheet still matches that layout, and
 * reads the entered values back into row objects. The constructor collects the marked properties
 * into two dictionaries, and their keys tie every step together: WriteTemplateAsync adds sheet
 * names with those keys for the header value cells and the table columns, validation looks those
 * names up again, and ReadData uses them to find the header cells and to map the table columns
 * back to properties. Detail rows live in a table called "Detail".
 */
using Autofac;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

using Talbevia.Reports.Core;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Util;

namespace Talbevia.Reports.ExcelInterop.Templates {

    public abstract class Template<THeader, TDetail> : ITemplate<THeader, TDetail> where THeader : TemplateRow, new() where TDetail : TemplateRow, new() {
        /// <summary>
        /// When true, WriteTemplateAsync adds a "TemplateName" name to the sheet whose value is
        /// TemplateName.
        /// </summary>
        protected virtual bool ShouldWriteTemplateNameToWorksheet { get; } = true;

        /// <summary>
        /// Used both as the name of the detail table and as the prefix of every detail field key;
        /// GetTableColumnMap strips it off again when reading.
        /// </summary>
        protected const string TableName = "Detail";
        /// <summary>
        /// The table range spans tableStartRow to tableStartRow + 10 with its first row as headers,
        /// so a new template has 10 empty data rows.
        /// </summary>
        private const int _tableRowCount = 10;
        private readonly Microsoft.Office.Interop.Excel.Worksheet _worksheet;
        /// <summary>
        /// Keyed by the bare property name, for example "Amount"; each key is also the sheet name
        /// of that field's value cell.
        /// </summary>
        private readonly Dictionary<string, TemplateFieldAttribute> _headerFields;
        /// <summary>
        /// Keyed by "Detail" plus the property name, for example "DetailAmount"; each key also
        /// names that table column.
        /// </summary>
        private readonly Dictionary<string, TemplateFieldAttribute> _detailFields;
        public abstract string Title { get; }

        /// <summary>
        /// Where the labels, hints and list values of the fields are looked up; a template of
        /// another assembly gives its own resources.
        /// </summary>
        protected virtual System.Resources.ResourceManager ResourceManager => Resources.ResourceManager;
        /// <summary>
        /// The three services are resolved from the container only on first use, not when the
        /// template is constructed.
        /// </summary>
        private readonly Lazy<ISpecializeComException> _specializeComException = new Lazy<ISpecializeComException>(() => ServiceLocator.Container.Resolve<ISpecializeComException>());
        private readonly Lazy<ISwitchToMacroContext> _switchToMacroContext = new Lazy<ISwitchToMacroContext>(() => ServiceLocator.Container.Resolve<ISwitchToMacroContext>());
        private readonly Lazy<IApplyTemplateStyles> _applyTemplateStyles = new Lazy<IApplyTemplateStyles>(() => ServiceLocator.Container.Resolve<IApplyTemplateStyles>());

        /// <summary>
        /// Reflection runs here once per instance, so every later method works from the same
        /// attribute objects that GetColumnsFromTemplateType filled in.
        /// </summary>
        protected Template(Microsoft.Office.Interop.Excel.Worksheet activeWS) {
            _worksheet = activeWS;
            _headerFields = GetColumnsFromTemplateType<THeader>();
            _detailFields = GetColumnsFromTemplateType<TDetail>(TableName);
        }

        public virtual string TemplateName {
            get {
                return GetType().Name;
            }
        }

        public Microsoft.Office.Interop.Excel.Worksheet Worksheet {
            get {
                return _worksheet;
            }
        }

        /// <summary>
        /// Only properties carrying TemplateFieldAttribute are included. Each attribute gets its
        /// property attached and, when it has no format, a default one. Because the key comes from
        /// the property name, a property with two such attributes makes Dictionary.Add throw on the
        /// second.
        /// </summary>
        private static Dictionary<string, TemplateFieldAttribute> GetColumnsFromTemplateType<TRow>(string namePrefix = "") {
            var templateFields = new Dictionary<string, TemplateFieldAttribute>();

            foreach (var property in typeof(TRow).GetProperties()) {
                foreach (var attribute in property.GetCustomAttributes<TemplateFieldAttribute>(false)) {
                    attribute.AttachedProperty = property;

                    // An explicit Format on the attribute always wins; the default only fills in
                    // an empty one.
                    if (string.IsNullOrEmpty(attribute.Format)) {
                        attribute.Format = GetDefaultColumnFormat(property);
                    }

                    templateFields.Add(namePrefix + attribute.AttachedProperty.Name, attribute);
                }
            }

            return templateFields;
        }

        /// <summary>
        /// Only a nullable DateTime gets the Excel format "m/d/yyyy". For a plain DateTime,
        /// GetTargetType returns null, so that property gets an empty format too.
        /// </summary>
        private static string GetDefaultColumnFormat(PropertyInfo property) {
            return GetTargetType(property) == typeof(DateTime)
                ? "m/d/yyyy"
                : string.Empty
                ;
        }

        /// <summary>
        /// Both scopes stay open until the method returns, so the header, the table and
        /// WriteTemplateInternal all run inside them. On exit they are disposed in reverse order:
        /// calculation first, then redraw.
        /// </summary>
        public async Task WriteTemplateAsync() {
            await using var excelRedrawScope = await ServiceLocator.Container.Resolve<IExcelScopeFactory<IIndicateLongExcelOperationScope>>().CreateAsync();
            await using var excelCalculationScope = await ServiceLocator.Container.Resolve<IExcelScopeFactory<IManualExcelCalculationScope>>().CreateAsync();

            if (ShouldWriteTemplateNameToWorksheet) {
                _ = _worksheet.Names.Add("TemplateName", TemplateName, false, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }

            if (!string.IsNullOrEmpty(Title)) {
                // The title always goes into A1, above any header fields.
                Microsoft.Office.Interop.Excel.Range titleCell = _worksheet.Cells[1, 1];
                titleCell.Value2 = Title;
                _applyTemplateStyles.Value.ApplyToTitleCell(titleCell);
            }

            await _switchToMacroContext.Value.YieldAsync();

            // The header must be written before the detail table, because WriteDetailTemplate
            // places the table below the used range, and the header cells are part of that range.
            WriteHeaderTemplate();
            WriteDetailTemplate();

            // SetRangeValidation selects every range it touches, so without this the selection
            // would end on the last detail column.
            _ = ((Microsoft.Office.Interop.Excel._Worksheet)_worksheet).Range["A1", Type.Missing].Select();

            WriteTemplateInternal();
        }

        /// <summary>
        /// Hook for subclasses. It runs last, while the redraw and calculation scopes are still
        /// open.
        /// </summary>
        protected virtual void WriteTemplateInternal() { }

        /// <summary>
        /// For each field, writes the localized label plus ":" at (Row, Column) and names the cell
        /// to its right with the field key; that value cell is what validation and ReadHeaderData
        /// later look up.
        /// </summary>
        private void WriteHeaderTemplate() {
            foreach (var item in _headerFields) {
                string nameRefersTo = item.Key;
                var templateField = item.Value;
                var targetType = GetTargetType(templateField.AttachedProperty);
                // GetTargetType returns null for any value type that is not Nullable<T>, so an int
                // property fails here while int? and string pass.
                if (targetType == null) {
                    throw new ArgumentException($"Property {nameRefersTo} is not nullable. Every property in the template row needs to be nullable.");
                }

                Microsoft.Office.Interop.Excel.Range nameCell = _worksheet.Cells[templateField.Row, templateField.Column];
                nameCell.Value2 = $"{ResourceManagerHelper.GetResource(ResourceManager, templateField.Name)}:";
                _applyTemplateStyles.Value.ApplyToHeaderTitleCell(nameCell);

                Microsoft.Office.Interop.Excel.Range valueCell = _worksheet.Cells[templateField.Row, templateField.Column + 1];
                _ = _worksheet.Names.Add(nameRefersTo, valueCell, false, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                _applyTemplateStyles.Value.ApplyToHeaderValueCell(valueCell);

                // For bool, the list entries are resource keys, resolved to localized text in
                // SetRangeValidation. This replaces any ValidationValues on the attribute, and the
                // formula, format, alignment and merge steps are skipped.
                if (targetType == typeof(bool)) {
                    templateField.ValidationValues = new[] {
                        "TemplateBoolYes",
                        "TemplateBoolNo",
                    };
                } else {
                    if (!string.IsNullOrEmpty(templateField.Formula)) {
                        valueCell.Formula = templateField.Formula;
                    }
                    valueCell.NumberFormat = templateField.Format;

                    valueCell.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft;
                    // With MergeColumns = 3, the value cell and the two cells to its right become
                    // one merged cell.
                    if (templateField.MergeColumns > 1) {
                        _ = valueCell.get_Resize(1, templateField.MergeColumns).Merge(Type.Missing);
                    }
                }
                SetRangeValidation(valueCell, templateField);
                if (templateField.LabelTooltipLocalizedTextKey != null && templateField.ValidationValues == null
                    && targetType != typeof(DateTime) && targetType != typeof(int) && targetType != typeof(decimal)) {
                    // Fields without a validation rule get an input-only one so the hint has a
                    // Validation object to attach to.
                    _ = valueCell.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateInputOnly);
                }
                AddHintIfNeeded(templateField, valueCell);
            }
        }

        /// <summary>
        /// Does nothing without a tooltip key. Otherwise it sets the input message of the cell's
        /// Validation, which the callers first give a rule so the message has something to attach
        /// to.
        /// </summary>
        private void AddHintIfNeeded(TemplateFieldAttribute templateField, Microsoft.Office.Interop.Excel.Range value) {
            if (templateField.LabelTooltipLocalizedTextKey == null) {
                return;
            }

            string hintText = ResourceManagerHelper.GetResource(ResourceManager, templateField.LabelTooltipLocalizedTextKey);
            value.Validation.InputMessage = hintText;
        }

        private void WriteDetailTemplate() {
            _applyTemplateStyles.Value.ApplyToSheet(_worksheet);
            // Starts the table one blank row below the used range. A used range starting at row 1
            // with 5 rows gives 5 + 1 + 1 = 7, leaving row 6 empty.
            var tableStartRow = _worksheet.UsedRange.Rows.Count + _worksheet.UsedRange.Row + 1;
            Microsoft.Office.Interop.Excel.Range range = _worksheet.Range[
                _worksheet.Cells[tableStartRow, 1],
                _worksheet.Cells[tableStartRow + _tableRowCount, _detailFields.Count]
                ];

            var table = _worksheet.ListObjects.Add(Microsoft.Office.Interop.Excel.XlListObjectSourceType.xlSrcRange, range, XlListObjectHasHeaders: Microsoft.Office.Interop.Excel.XlYesNoGuess.xlYes);
            table.Name = TableName;
            _applyTemplateStyles.Value.ApplyToTable(table);

            // Table columns are matched to detail fields by position, in the dictionary's
            // enumeration order: the first field gets column 1, and so on.
            int columnCount = 0;
            foreach (var item in _detailFields) {
                string nameRefersTo = item.Key;
                var templateField = item.Value;

                columnCount++;
                var column = table.ListColumns[columnCount];
                column.Name = ResourceManagerHelper.GetResource(ResourceManager, templateField.Name);
                column.Range.ColumnWidth = templateField.Width;

                if (templateField.LabelTooltipLocalizedTextKey != null) {
                    // Cell (1,1) of the column range is its header cell, so the hint appears on
                    // the header rather than on the data cells.
                    Microsoft.Office.Interop.Excel.Range headerValidationCell = column.Range.Cells[1, 1];
                    _ = headerValidationCell.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateInputOnly);

                    AddHintIfNeeded(templateField, headerValidationCell);
                }

                // The name covers the whole column, header included. ValidateDetailTemplate and
                // GetTableColumnMap read this name back from column.Range.Name.
                _ = _worksheet.Names.Add(nameRefersTo, column.Range, false, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                if (!string.IsNullOrEmpty(templateField.Formula)) {
                    column.DataBodyRange.Formula = templateField.Formula;
                }
                column.DataBodyRange.NumberFormat = templateField.Format;

                // This runs on the data body only, so the header cell keeps the input-only rule
                // added above.
                SetRangeValidation(column.DataBodyRange, templateField);
            }
        }

        /// <summary>
        /// A list of values takes priority over the type-based rules. The bounds on dates, whole
        /// numbers and decimals are set so low that the rules mostly enforce the type. Fields of
        /// any other type, such as string, get no rule here.
        /// </summary>
        private void SetRangeValidation(Microsoft.Office.Interop.Excel.Range column, TemplateFieldAttribute templateField) {
            _ = column.Select();
            var validation = column.Validation;

            if (templateField.ValidationValues != null) {
                // Each resource key is resolved to its localized text, and the results are joined
                // with commas into the list source.
                var validationValues = templateField.ValidationValues
                    .Select(resourceName => ResourceManagerHelper.GetResource(ResourceManager, resourceName))
                    .ToArray();

                _ = validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop,
                    Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, validationValues.JoinBy(","), Type.Missing);
                return;
            }

            var targetType = GetTargetType(templateField.AttachedProperty);
            if (targetType == typeof(DateTime)) {
                _ = validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateDate, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop,
                    Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlGreater, new DateTime(1900, 1, 1), Type.Missing);
                return;
            }

            if (targetType == typeof(int)) {
                _ = validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateWholeNumber, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop,
                    Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlGreater, int.MinValue, Type.Missing);
                return;
            }

            if (targetType == typeof(decimal)) {
                _ = validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateDecimal, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertStop,
                    Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlGreater, decimal.MinValue, Type.Missing);
                return;
            }
        }

        /// <summary>
        /// Returns the underlying type for Nullable&lt;T&gt;, null for other value types, and the
        /// declared type for reference types. For example, decimal? gives decimal, decimal gives
        /// null and string gives string.
        /// </summary>
        private static Type GetTargetType(PropertyInfo property) {
            return property.PropertyType.IsValueType
                ? Nullable.GetUnderlyingType(property.PropertyType)
                : property.PropertyType;
        }

        /// <summary>
        /// Schema errors (wrong sheet, missing names, missing table or columns) are collected
        /// first; GetValidationErrorsAsync only runs when none were found.
        /// </summary>
        public async Task<IReadOnlyCollection<TemplateValidationError>> ValidateTemplateAsync(IReadOnlyCollection<int> selectedDetailRows, CancellationToken token) {
            await _switchToMacroContext.Value.YieldAsync();

            var errorList = new List<TemplateValidationError>();

            var isSheetForTemplateType = ServiceLocator.Container.Resolve<IIsSheetForTemplateType>();
            if (isSheetForTemplateType.IsSheetForTemplateType(_worksheet, TemplateName)) {
                ValidateHeaderTemplate(errorList);
                ValidateDetailTemplate(errorList);
            } else {
                // A sheet that is not for this template gets this single error, and the header and
                // detail checks are skipped.
                errorList.Add(new TemplateValidationError(Resources.InvalidTemplate, isTemplateSchemaRelated: false));
            }

            return errorList.Any()
                ? errorList
                : await GetValidationErrorsAsync(token);
        }

        /// <summary>
        /// Default returns no errors; subclasses add checks that apply to a sheet whose layout is
        /// already correct.
        /// </summary>
        protected virtual async Task<IReadOnlyCollection<TemplateValidationError>> GetValidationErrorsAsync(CancellationToken token) {
            return await Task.FromResult(Array.Empty<TemplateValidationError>());
        }

        /// <summary>
        /// Only required fields are checked. Resolving Range[name] throws a COM exception when the
        /// name is gone; only the name-not-found case is turned into an error, and any other COM
        /// failure propagates.
        /// </summary>
        private void ValidateHeaderTemplate(List<TemplateValidationError> errorList) {
            foreach (var attributebyName in _headerFields) {
                string nameRefersTo = attributebyName.Key;
                var templateField = attributebyName.Value;

                if (!templateField.Required) {
                    continue;
                }

                try {
                    _ = _worksheet.Range[nameRefersTo, Type.Missing];
                } catch (COMException comException) when (_specializeComException.Value.Specialize(comException) is NameNotFoundComException) {
                    errorList.Add(new TemplateValidationError(
                        Resources.FieldNotFoundInTemplate.Format(templateField.Name),
                        isTemplateSchemaRelated: true
                        ));
                }
            }
        }

        /// <summary>
        /// A missing table gives one error and stops, since no column can be checked without it.
        /// </summary>
        private void ValidateDetailTemplate(List<TemplateValidationError> errorList) {
            var listObject = GetListObjectFromWorksheet(_worksheet, TableName);
            if (listObject == null) {
                errorList.Add(new TemplateValidationError(
                    Resources.ListNotFoundInTemplate.Format(_worksheet.Name, TableName),
                    isTemplateSchemaRelated: true
                    ));
                return;
            }

            foreach (var attributebyName in _detailFields) {
                string nameRefersTo = attributebyName.Key;
                var templateField = attributebyName.Value;

                if (!templateField.Required) {
                    continue;
                }

                var columnWithNameFound = false;
                // Columns whose range has no name throw name-not-found when Name is read, and are
                // simply passed over.
                foreach (Microsoft.Office.Interop.Excel.ListColumn column in listObject.ListColumns) {
                    try {
                        // Compares the short form, for example "Sheet1!DetailAmount" becomes
                        // "DetailAmount", with the field key.
                        if (GetShortNameFromNameRange((Microsoft.Office.Interop.Excel.Name)column.Range.Name) == nameRefersTo) {
                            columnWithNameFound = true;
                            break;
                        }
                    } catch (COMException comException) when (_specializeComException.Value.Specialize(comException) is NameNotFoundComException) {
                        continue;
                    }
                }

                if (!columnWithNameFound) {
                    errorList.Add(new TemplateValidationError(
                    message: Resources.ColumnNotFoundInTemplate.Format(ResourceManagerHelper.GetResource(ResourceManager, templateField.Name)),
                    isTemplateSchemaRelated: true
                    ));
                }
            }
        }

        /// <summary>
        /// Tries the exact table name first. If that index is bad, it returns the first table whose
        /// name begins with TableName, such as "Detail2", and returns null when none does.
        /// </summary>
        protected Microsoft.Office.Interop.Excel.ListObject GetListObjectFromWorksheet(Microsoft.Office.Interop.Excel.Worksheet worksheet, string tableName) {
            try {
                return worksheet.ListObjects[tableName];
            } catch (System.Runtime.InteropServices.COMException comException) when (_specializeComException.Value.Specialize(comException) is BadIndexComException) { }

            foreach (Microsoft.Office.Interop.Excel.ListObject listObject in worksheet.ListObjects) {
                if (listObject.Name.StartsWith(TableName, StringComparison.InvariantCulture)) {
                    return listObject;
                }
            }

            return null;
        }

        /// <summary>
        /// Strips a sheet qualifier: "Sheet1!DetailAmount" gives "DetailAmount". An exclamation
        /// mark at index 0 is not stripped, so "!Foo" comes back unchanged.
        /// </summary>
        private static string GetShortNameFromNameRange(Microsoft.Office.Interop.Excel.Name nameRange) {
            var exclamationMarkIndex = nameRange.Name.IndexOf('!');
            if (exclamationMarkIndex > 0) {
                return nameRange.Name.Substring(exclamationMarkIndex + 1);
            }

            return nameRange.Name;
        }

        /// <summary>
        /// selectedDetailRows holds worksheet row numbers; null reads every data row.
        /// </summary>
        public TemplateData<THeader, TDetail> ReadData(IReadOnlyCollection<int> selectedDetailRows = null) {
            var header = ReadHeaderData();
            var detail = ReadDetailData(selectedDetailRows);

            return new TemplateData<THeader, TDetail>(header, detail);
        }

        /// <summary>
        /// A missing name throws only for required fields. For an optional field the cell is
        /// skipped and the property keeps the value the THeader constructor gave it.
        /// </summary>
        private THeader ReadHeaderData() {
            var header = new THeader();

            foreach (var attributebyName in _headerFields) {
                string nameRefersTo = attributebyName.Key;
                var templateField = attributebyName.Value;

                Microsoft.Office.Interop.Excel.Range value = null;
                try {
                    value = _worksheet.Range[nameRefersTo, Type.Missing];
                } catch (COMException comException) when (_specializeComException.Value.Specialize(comException) is NameNotFoundComException) {
                    if (templateField.Required) {
                        throw new RangeNotFoundOnCurrentSheetException(nameRefersTo);
                    }
                }

                if (value != null) {
                    // A cell holding an Excel error stops the whole read with ErrorInCellException
                    // naming the field.
                    VerifyExcelErrors((object)value.Value2, nameRefersTo);
                    header[nameRefersTo] = value.Value2;
                }
            }

            return header;
        }

        /// <summary>
        /// Returns an empty list when no detail table can be found.
        /// </summary>
        private List<TDetail> ReadDetailData(IReadOnlyCollection<int> selectedDetailRows) {
            var table = GetListObjectFromWorksheet(_worksheet, TableName);
            var detailData = new List<TDetail>();
            if (table == null) {
                return detailData;
            }

            var columnMap = GetTableColumnMap(table);
            // Value on a range returns a 1-based two-dimensional array, so both loops start at 1.
            object[,] data = table.DataBodyRange.Value;
            // Tracks the worksheet row of each data row. With DataBodyRange.Row = 8, the first
            // pass checks row 8 against selectedDetailRows.
            var currentRow = table.DataBodyRange.Row - 1;
            for (int rowNumber = 1; rowNumber <= data.GetLength(0); rowNumber++) {
                currentRow++;
                if (selectedDetailRows?.Contains(currentRow) == false) {
                    continue;
                }

                var rowItem = new TDetail();
                bool rowHasData = false;
                for (int columnNumber = 1; columnNumber <= data.GetLength(1); columnNumber++) {
                    var columnName = columnMap[columnNumber];
                    // Columns whose mapped name starts with "!" after trimming are not read.
                    if (columnName.Trim().StartsWith("!", StringComparison.InvariantCulture)) {
                        continue;
                    }

                    var value = data[rowNumber, columnNumber];
                    VerifyExcelErrors(value, columnName);

                    // Whitespace-only text counts as empty.
                    if (value is string valueString && string.IsNullOrWhiteSpace(valueString)) {
                        value = null;
                    }

                    // An empty cell keeps an empty-string default from the TDetail constructor
                    // rather than replacing it with null; otherwise the cell value, including
                    // null, is stored.
                    rowItem[columnName] = value == null && Equals(rowItem[columnName], string.Empty)
                        ? string.Empty
                        : value;

                    if (value != null) {
                        rowHasData = true;
                    }
                }
                // Rows with no non-empty cell are dropped, so the blank rows of a new table
                // produce no items.
                if (rowHasData) {
                    detailData.Add(rowItem);
                }
            }

            return detailData;
        }

        /// <summary>
        /// Uses the IsError extension to detect Excel error values; any error cell aborts the read
        /// with the field name.
        /// </summary>
        private static void VerifyExcelErrors(object value, string fieldName) {
            if (value.IsError()) {
                throw new ErrorInCellException(fieldName);
            }
        }

        /// <summary>
        /// Maps each 1-based column position to a row property name. For example,
        /// "Sheet1!DetailAmount" becomes "DetailAmount" and then "Amount". A column without a name
        /// falls back to its header text.
        /// </summary>
        private Dictionary<int, string> GetTableColumnMap(Microsoft.Office.Interop.Excel.ListObject tbl) {
            var columnMap = new Dictionary<int, string>();
            for (int columnNumber = 1; columnNumber <= tbl.ListColumns.Count; columnNumber++) {
                var tableColumn = tbl.ListColumns[columnNumber];
            
                try {
                    var columnName = GetShortNameFromNameRange((Microsoft.Office.Interop.Excel.Name)tableColumn.Range.Name);
                
                    if (columnName.StartsWith(TableName, StringComparison.InvariantCulture)) {
                        columnName = columnName.Substring(TableName.Length);
                    }

                    columnMap.Add(columnNumber, columnName);
                } catch (COMException comException) when (_specializeComException.Value.Specialize(comException) is NameNotFoundComException) {
                    columnMap.Add(columnNumber, tableColumn.Name);
                }
            }
            return columnMap;
        }

    }
}
