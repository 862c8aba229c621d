/*
 * Parameterless factory returning an IGetPotentialArgumentValues source.
 */
namespace Talbevia.Reports.ExcelInterop.IntelliSense
{
public interface IGetPotentialArgumentValuesFactory
{
IGetPotentialArgumentValues Create( );
}
}
