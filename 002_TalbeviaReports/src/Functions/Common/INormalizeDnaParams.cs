/*
 * Normalizes three or four 2-D argument arrays plus a trailing rest array into one sequence of 2-D
 * arrays.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.Functions.Common
{
public interface INormalizeDnaParams
{
IEnumerable< object[,] > Normalize( object[,] first , object[,] second , object[,] third , object[,] fourth , object[] rest );
IEnumerable< object[,] > Normalize( object[,] first , object[,] second , object[,] third , object[] rest );
}
}
