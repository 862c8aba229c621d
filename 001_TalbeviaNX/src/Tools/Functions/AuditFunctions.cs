/*
 * Exposes one Excel worksheet function that returns the running add-in's version text, resolved
 * from the service container on each call.
 */
namespace Talbevia.NX.Tools.Functions;

using Autofac;
using ExcelDna.Integration;
using Reports.Core;
using Reports.Core.Versioning;

public static class AuditFunctions
{
    /// <summary>
    /// Description holds a resource key, which FunctionRegistrationExtensions.LocalizeFunctions
    /// replaces with the localized text when functions are registered.
    /// </summary>
    [ExcelFunction(
        Name = "VELIXOTOOLSVERSION",
        Description = "ReturnsVersionOfTalbeviaToolsInUse",
        Category = "Talbevia NX",
        HelpTopic = "https://help.example/support/solutions/articles/153000204564")]
    public static object TalbeviaToolsVersion() =>
        ServiceLocator.Container.Resolve<IGetAppVersion>().VersionWithBitnessAndChannel;
}
