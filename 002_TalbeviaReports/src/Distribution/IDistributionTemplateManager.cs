/*
 * Asynchronous worksheet distribution commands: each member returns a Task, and only
 * ProcessAllOnWorksheetAsync takes a Worksheet argument.
 */
using System.Threading.Tasks;

using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Distribution
{
public interface IDistributionTemplateManager
{
Task CreateNewDistributionWorksheetAsync( );
Task DistributeAllOnCurrentWorksheetAsync( );
Task ProcessAllOnWorksheetAsync( Worksheet worksheet );
Task DistributeSelectedRowsOnCurrentWorksheetAsync( );
Task ValidateCurrentWorksheetAsync( );
}
}
