/*
 * Actions a web dialog can run, such as logins, sharing, feedback and signup.
 */
namespace Core.WebDialog
{
    public enum WebDialogActions
    {
        SpotifyLogin,
        SpotifyLogout,
        FacebookLogin,
        FacebookLogout,
        FacebookShare,
        StandardForm,
        SendFeedback,
        NewsletterSignup
    }
}
