/*
 * Filter modes: exclude, include, or both.
 */
namespace Core
{
    public enum FilterMode
    {
        Exclude,
        Include, 
        Both
    }
}
