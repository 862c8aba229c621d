/*
 * Calls Excel's SpecialCells for one cell type and turns a COMException into null; Excel raises
 * one, for example, when no cells of that type exist.
 */
using System;
using System.Runtime.InteropServices;

namespace Talbevia.Reports.ExcelInterop.Ranges
{
    public class GetSpecialCellsService : IGetSpecialCells
    {
        public Microsoft.Office.Interop.Excel.Range Find(Microsoft.Office.Interop.Excel.Range range, Microsoft.Office.Interop.Excel.XlCellType cellType)
        {
            try
            {
                return range.SpecialCells(cellType);
            } 
            catch (COMException)
            {
                return null;
            }
        }
    }
}
