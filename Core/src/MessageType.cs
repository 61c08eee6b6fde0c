/*
 * Message kinds: error, information, question, exclamation.
 */
namespace Core
{
    public enum MessageType
    {
        Error,
        Information, 
        Question,
        Exclamation
    }
}
