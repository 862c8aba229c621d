/*
 * Returns all possible argument values as a sequence.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.ExcelInterop.IntelliSense
{
public interface IGetPotentialArgumentValues
{
IEnumerable< IPotentialArgumentValue > GetAllPossibleValues( );
}
}
