/*
 * Holds one option as a settable Name and Value string pair.
 */
namespace Core
{
public class DropDownOption
{
    public string Name { get; set; }
    public string Value { get; set; }
}
}
