// Stand-in for WMPLib (Windows Media Player's type library): the play states and the player's object interfaces AxWindowsMediaPlayer hands out.
namespace WMPLib
{
    public enum WMPPlayState
    {
        wmppsUndefined = 0,
        wmppsStopped = 1,
        wmppsPaused = 2,
        wmppsPlaying = 3,
        wmppsScanForward = 4,
        wmppsScanReverse = 5,
        wmppsBuffering = 6,
        wmppsWaiting = 7,
        wmppsMediaEnded = 8,
        wmppsTransitioning = 9,
        wmppsReady = 10,
        wmppsReconnecting = 11,
        wmppsLast = 12
    }

    public interface IWMPControls
    {
        void play();
        void pause();
        void stop();
        /// <summary>Seconds from the start of the media.</summary>
        double currentPosition { get; set; }
        /// <summary>"mm:ss".</summary>
        string currentPositionString { get; }
    }

    public interface IWMPSettings
    {
        /// <summary>0 to 100.</summary>
        int volume { get; set; }
        bool mute { get; set; }
        bool autoStart { get; set; }
    }

    public interface IWMPMedia
    {
        /// <summary>Seconds; 0 until the media is opened.</summary>
        double duration { get; }
        string durationString { get; }
        string sourceURL { get; }
        string name { get; }
    }

    public interface IWMPErrorItem
    {
        int errorCode { get; }
        string errorDescription { get; }
    }

    public interface IWMPError
    {
        int errorCount { get; }
        IWMPErrorItem get_Item(int dwIndex);
        void clearErrorQueue();
    }
}
