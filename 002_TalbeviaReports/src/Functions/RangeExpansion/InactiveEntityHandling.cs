/*
 * Chooses whether inactive entities are included in expansions or excluded from them.
 */
namespace Talbevia.Reports.Functions.RangeExpansion
{
public enum InactiveEntityHandling
{
Include ,
Exclude ,
}
}
