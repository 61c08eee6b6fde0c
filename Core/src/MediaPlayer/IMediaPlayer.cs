/*
 * Media player contract: load a URL, play, stop, seek, set volume and read state, with events for
 * position, buffering, play state, playback info and errors.
 */
using System;

namespace Core.MediaPlayer
{
    public interface IMediaPlayer
    {
        event PositionChangedEventHandler PositionChangedEvent;
        event BufferingStartedEventHandler BufferingStartedEvent;
        event BufferingFinishedEventHandler BufferingFinishedEvent;
        event PlayStateChangedEventHandler PlayStateChangedEvent;
        /// <summary>
        /// Playback info changes reuse the position delegate, so these handlers also receive no
        /// arguments.
        /// </summary>
        event PositionChangedEventHandler PlaybackInfoChangedEvent;
        event ErrorEventHandler ErrorEvent;

        /// <summary>
        /// Returns object, so callers must cast it to the platform player type they expect.
        /// </summary>
        object GetPlayerObject();
        MediaPlayerPlayState GetPlayState();
        double GetDurationOfCurrentMedia();
        double GetCurrentMediaPosition();
        void SetCurrentMediaPosition(double position);
        int GetMediaVolume();
        void SetMediaVolume(int volume);
        void SkipForwardBySeconds(double secondsToSkip);
        void SetMediaUrl(string url);
        void Play();
        void Stop();
        void UnloadMedia();
        /// <summary>
        /// Its (object, EventArgs) shape lets it be attached directly as a handler for a native
        /// player's error event.
        /// </summary>
        void NativeMediaPlayerErrorEvent(object sender, System.EventArgs e);
        void RemovePositionChangeHandler();
        void RemovePlayStateChangeHandler();
    }

    public delegate void PositionChangedEventHandler();

    public delegate void BufferingStartedEventHandler();

    public delegate void BufferingFinishedEventHandler();

    public delegate void PlayStateChangedEventHandler(MediaPlayerPlayState playState);
    
    public delegate void ErrorEventHandler(MediaPlayerError error);
}
