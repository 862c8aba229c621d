/*
 * Maps a COMException to a more specific Exception instance.
 */
using System;
using System.Runtime.InteropServices;

namespace Talbevia.Reports.ExcelInterop
{
public interface ISpecializeComException
{
Exception Specialize( COMException exception );
}
}
