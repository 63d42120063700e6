/*
 * Chooses SI or other units, numbered from one, so zero matches no member.
 */
namespace selmelia.Core.Enums
{
    public enum UnitTypeOption
    {
        SI = 1,

        Other = 2
    }
}
