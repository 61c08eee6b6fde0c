namespace Core
{
    public enum MediaPlayerPlayState
    {
        //
        // Summary:
        //     The media player play state is unknown.
        Unknown = 0,
        //
        // Summary:
        //     The media player is playing.
        Playing = 1,
        //
        // Summary:
        //     The media player is buffering more data in order to continue or begin playing.
        Buffering = 2,
        //
        // Summary:
        //     The media player is not playing and is waiting for a stream to begin.
        Waiting = 3,
        /// <summary>
        /// Reconnecting and Last have no summary. The numeric values are fixed explicitly, so
        /// reordering the members does not change the stored or compared numbers.
        /// </summary>
        Reconnecting = 4,
        Last = 5,
        //
        // Summary:
        //     The media player is not playing and the playlist is at an end. This can happen
        //     when there is nothing to play or after the end of the current item has been reached
        //     and the playlist has nothing more to play.
        Ended = 6,
        //
        // Summary:
        //     The media player is not playing.
        Paused = 7,
        //
        // Summary:
        //     The media player is ready to play its first media item or is not playing and
        //     there is an item to play.
        Ready = 8
    }
}
