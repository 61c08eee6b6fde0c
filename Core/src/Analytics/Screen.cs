/*
 * Analytics screen names covering track lists, music fetching, search, settings and support pages,
 * and each configuration wizard step.
 */
namespace Core.Analytics
{
    /// <summary>
    /// Members take values 0 upward in declared order, so inserting one renumbers those after it.
    /// </summary>
    public enum Screen
    {
        Playlist,
        Shortlist,
        GetMusic,
        BuyShortlist,
        Search,
        TagTrack,
        Statistics,
        ManageDevices,
        GeneralSettings,
        WhoIFollow,
        SourceSettings,
        FilterSettings,
        NetworkSettings,
        AboutApp,
        Chat,
        WhatsNew,
        NewsletterSignup,
        DiscussOnFacebook,
        SupportFAQs,
        SendFeedback,
        ConfigWizardCreateAccount,
        ConfigWizardWelcome,
        ConfigWizardSources,
        ConfigWizardGenres,
        ConfigWizardQuality,
        ConfigWizardDig
    }
}
