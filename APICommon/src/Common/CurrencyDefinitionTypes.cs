/*
 * Defines three kinds of currency definition, numbered explicitly from zero.
 */
namespace APICommon.Common
{
    public enum CurrencyDefinitionTypes
    {
        Fixed = 0,
        UserDefined = 1,
        Dynamic = 2
    }
}
