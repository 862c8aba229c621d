using System.Runtime.Serialization;

namespace Talbevia.Reports.Api.Model
{
    /// <summary>
    /// The body of the action that updates the budget balances from every line of a forecast: the
    /// forecast, by project and revision.
    /// </summary>
    [DataContract]
    public class UpdateBudgetBalanceForAllLines
    {
        public UpdateBudgetBalanceForAllLines(BudgetForecast entity = default(BudgetForecast))
        {
            Entity = entity;
        }

        [DataMember(Name = "entity", EmitDefaultValue = false)]
        public BudgetForecast Entity { get; set; }
    }
}
