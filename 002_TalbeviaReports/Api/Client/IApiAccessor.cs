namespace Talbevia.Reports.Api.Client
{
    /// <summary>
    /// What every API class of the endpoint exposes: its configuration and the factory that decides
    /// which responses fail.
    /// </summary>
    public interface IApiAccessor
    {
        Configuration Configuration { get; set; }

        ExceptionFactory ExceptionFactory { get; set; }
    }
}
