/*
 * Lists filter match kinds with lowercase Description text; for example, IsOnly has "is only".
 */
using APICommon.Common;

namespace APICommon.Common
{
    public enum FilterType
    {
        [System.ComponentModel.Description("contains")]
        Contains,
        [System.ComponentModel.Description("equals")]
        Equals,
        [System.ComponentModel.Description("is only")]
        IsOnly
    }
}
