using Microsoft.VisualBasic;
using System.Runtime.InteropServices;

namespace Talbevia.Reports.ExcelInterop.Ranges
{
    /// <summary>
    /// Reads spill details through late binding, yielding null when spills are unsupported, absent
    /// or unreadable.
    /// </summary>
    public class GetSpillInfoService : IGetSpillInfo
    {
        private readonly IAreDynamicArraysSupported _areDynamicArraysSupported;
        
        public GetSpillInfoService(IAreDynamicArraysSupported areDynamicArraysSupported)
        {
            _areDynamicArraysSupported = areDynamicArraysSupported;
        }

        public SpillInfo Find(Microsoft.Office.Interop.Excel.Range range)
        {
            // Without dynamic array support the spill members cannot be relied on, so no lookup is
            // tried.
            if (!_areDynamicArraysSupported.AreDynamicArraysSupported)
            {
                return null;
            }

            // HasSpill, SpillParent and SpillingToRange are read dynamically because the
            // referenced interop type does not expose them.
            dynamic dynamicRange = range;
            try
            {
                // Only HasSpill is guarded; a COMException here is treated as no spill.
                if (dynamicRange.HasSpill == false)
                {
                    return null;
                }

            } catch (COMException)
            {
                return null;
            }
            // The spill parent is that of the range's top-left cell, and the spill range is the
            // parent's own, since only the parent cell knows the whole array.
            var spillParentRange = (Microsoft.Office.Interop.Excel.Range)((dynamic)range.Cells[1, 1]).SpillParent;
            return new SpillInfo(spillParentRange, ((dynamic)spillParentRange).SpillingToRange);
        }
    }
}
