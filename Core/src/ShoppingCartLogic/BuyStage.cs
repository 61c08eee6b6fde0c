/*
 * Store buying stages, from loading and login to adding tracks and getting cookies.
 */
namespace Core.ShoppingCartLogic
{
    public enum BuyStage
    {
        Loading,
        Login,
        LoggedIn,
        AddingTracks,
        TracksAdded,
        WaitingForCookies,
        GotCookies,
        NotCapable
    }
}
