/*
 * Declares eight alert types; None is 0, the default value.
 */
namespace Enums
{
    public enum RedAlertType
    {
        None,
        LowWater,
        LowEle,
        LowEnv,
        LowSafety,
        Education,
        Industry,
        Tourism
    }
}
