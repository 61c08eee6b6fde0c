/*
 * Button sets a message dialog can show.
 */
namespace Core
{
    public enum MessageButtons
    {
        YesNo,
        YesNoCancel, 
        Ok, 
        OkCancel
    }
}
