/*
 * Reads once, at construction, whether the running Excel supports dynamic arrays, and afterwards
 * reports that cached answer through the interface property.
 */
using ExcelDna.Integration;

namespace Talbevia.Reports.ExcelInterop {
  public class AreDynamicArraysSupportedService : IAreDynamicArraysSupported {
    readonly bool _dynamicArraySupported;

    public AreDynamicArraysSupportedService() {
      _dynamicArraySupported = ExcelDnaUtil.SupportsDynamicArrays;
    }

    public bool AreDynamicArraysSupported => _dynamicArraySupported;
  }
}
