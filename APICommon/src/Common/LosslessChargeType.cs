/*
 * Numbering is implicit, so reordering members changes their values; Absolute is zero.
 */
namespace APICommon.Common
{
    public enum LosslessChargeType
    {
        Absolute,
        Surcharge,
        Calculation,
        None,
        Unavailable
    }
}
