namespace Community.OData.Linq.OData.Query
{
    public class ODataQuerySettings
    {
        public HandleNullPropagationOption HandleNullPropagation { get; set; } = HandleNullPropagationOption.Default;
    }
}
