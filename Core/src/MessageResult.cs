/*
 * Answers a message dialog can return.
 */
namespace Core
{
    public enum MessageResult
    {
        Yes,
        No,
        Ok, 
        Cancel
    }
}
