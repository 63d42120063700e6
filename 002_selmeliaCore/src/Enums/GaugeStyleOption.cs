/*
 * Lists gauge styles; only one style is defined.
 */
namespace selmelia.Core.Enums
{
    public enum GaugeStyleOption
    {
        classic_VDO
    }
}
