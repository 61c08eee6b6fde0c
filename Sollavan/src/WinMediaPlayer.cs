using System;
using AxWMPLib;
using Core;
using Core.MediaPlayer;

namespace Sollavan
{
    /// <summary>
    /// Windows Media Player backend. The hosted control is handed out by GetPlayerObject so a form
    /// can place it; its native events are translated into the common player events.
    /// </summary>
    public class WinMediaPlayer : Core.MediaPlayer.MediaPlayer
    {
        // NS_E_FILE_NOT_FOUND: Windows Media Player cannot find or fetch the file or URL.
        private const int SourceNotFoundErrorCode = unchecked((int)0xC00D001A);

        private readonly AxWindowsMediaPlayer _player;

        public WinMediaPlayer(string name, int id)
        {
            _player = new AxWindowsMediaPlayer { Name = name, TabIndex = id };
            _player.PlayStateChange += (sender, e) => RaisePlayStateChangedEvent(ToPlayState(e.newState));
            _player.PositionChange += (sender, e) => RaisePositionChangedEvent();
            _player.Buffering += (sender, e) =>
            {
                if (e.start)
                    RaiseBufferingStartedEvent();
                else
                    RaiseBufferingFinishedEvent();
            };
            _player.ErrorEvent += NativeMediaPlayerErrorEvent;
        }

        /// <summary>
        /// Windows Media Player numbers its states Undefined, Stopped, Paused, Playing, ScanForward,
        /// ScanReverse, Buffering, Waiting, MediaEnded, Transitioning, Ready, Reconnecting, Last.
        /// A stopped player holds its media and can play it, so it counts as Ready.
        /// </summary>
        private static MediaPlayerPlayState ToPlayState(int wmpState)
        {
            switch (wmpState)
            {
                case 1:
                case 10:
                    return MediaPlayerPlayState.Ready;
                case 2:
                    return MediaPlayerPlayState.Paused;
                case 3:
                    return MediaPlayerPlayState.Playing;
                case 6:
                    return MediaPlayerPlayState.Buffering;
                case 7:
                    return MediaPlayerPlayState.Waiting;
                case 8:
                    return MediaPlayerPlayState.Ended;
                case 11:
                    return MediaPlayerPlayState.Reconnecting;
                case 12:
                    return MediaPlayerPlayState.Last;
                default:
                    return MediaPlayerPlayState.Unknown;
            }
        }

        public override object GetPlayerObject()
        {
            return _player;
        }

        public override MediaPlayerPlayState GetPlayState()
        {
            return ToPlayState((int)_player.playState);
        }

        public override double GetDurationOfCurrentMedia()
        {
            return _player.currentMedia == null ? 0 : _player.currentMedia.duration;
        }

        public override double GetCurrentMediaPosition()
        {
            return _player.Ctlcontrols.currentPosition;
        }

        public override void SetCurrentMediaPosition(double position)
        {
            _player.Ctlcontrols.currentPosition = position;
        }

        public override int GetMediaVolume()
        {
            return _player.settings.volume;
        }

        public override void SetMediaVolume(int volume)
        {
            _player.settings.volume = volume;
        }

        public override void SkipForwardBySeconds(double secondsToSkip)
        {
            _player.Ctlcontrols.currentPosition = _player.Ctlcontrols.currentPosition + secondsToSkip;
        }

        public override void SetMediaUrl(string url)
        {
            _player.URL = url;
        }

        public override void Play()
        {
            _player.Ctlcontrols.play();
        }

        public override void Stop()
        {
            _player.Ctlcontrols.stop();
        }

        public override void UnloadMedia()
        {
            _player.close();
        }

        /// <summary>
        /// Reports the oldest error in the player's queue, then clears the queue so the next error
        /// is read fresh.
        /// </summary>
        public override void NativeMediaPlayerErrorEvent(object sender, EventArgs e)
        {
            var error = _player.Error.get_Item(0);
            RaiseErrorEvent(new MediaPlayerError(
                error.errorCode == SourceNotFoundErrorCode ? MediaPlayerCommonError.SourceNotFound : MediaPlayerCommonError.Unknown,
                error.errorCode, error.errorDescription, _player.URL));
            _player.Error.clearErrorQueue();
        }

        public override void RemovePositionChangeHandler()
        {
            ClearPositionChangedEvent();
        }

        public override void RemovePlayStateChangeHandler()
        {
            ClearPlayStateChangedEvent();
        }
    }
}
