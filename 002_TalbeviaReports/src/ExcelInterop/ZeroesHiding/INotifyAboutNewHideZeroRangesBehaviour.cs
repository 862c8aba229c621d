/*
 * Issues a notification about hide-zero behaviour if needed, for one orientation.
 */
namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
public interface INotifyAboutNewHideZeroRangesBehaviour
{
void NotifyIfNeeded( RowsOrColumnsOrientation orientation );
}
}
