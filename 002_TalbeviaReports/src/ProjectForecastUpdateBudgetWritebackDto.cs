/*
 * Carries a project and forecast revision pair as a writeback entity.
 */
namespace Talbevia.Reports

{

    public class ProjectForecastUpdateBudgetWritebackDto : Talbevia.Reports.Writeback.IWritebackEntity

    {

        public string Project { get; set; }

        public string ForecastRevision { get; set; }

    }

}
