namespace Talbevia.Reports.Drilldown
{
    /// <summary>
    /// The formatter registered for one drillable entity type; the formatter factory resolves it
    /// by that type and uses it through the non-generic members.
    /// </summary>
    public interface IDrilldownFormatter<TEntity> : IDrilldownFormatter where TEntity : IDrillableEntity
    {
    }
}
