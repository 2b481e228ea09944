/*
 * Declares ten alert reasons; None is 0, the default value.
 */
namespace Enums
{
    public enum RedAlertReason
    {
        None,
        Pick,
        QuestCard,
        LowWater,
        LowEle,
        LowSafe,
        LowEnvi,
        LowEdu,
        LowInd,
        LowTour
    }
}
