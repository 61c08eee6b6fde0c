/*
 * Chat message kinds: Info or User.
 */
namespace Core.InAppMessaging
{
    public enum ChatMessageType
    {
        Info,
        User
    }
}
