/*
 * Lists the fields a filter can key on. Each member's Description attribute holds lowercase text;
 * for example, Label has "label".
 */
using APICommon.Common;

namespace APICommon.Common
{
    public enum FilterKey
    {
        [System.ComponentModel.Description("none")]
        None,
        [System.ComponentModel.Description("artist")]
        Artist,
        [System.ComponentModel.Description("remixer")]
        Remixer,
        [System.ComponentModel.Description("label")]
        Label,
        [System.ComponentModel.Description("genre")]
        Genre
    }
}
