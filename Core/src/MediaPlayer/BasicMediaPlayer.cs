/*
 * Defines the error record and the abstract base that concrete media players extend. Subclasses
 * implement the playback, seek, volume and media-loading members, and they report progress through
 * the protected Raise methods, which forward to whatever handlers are subscribed to the public
 * events. Errors travel as MediaPlayerError objects that pair a shared category with a native
 * code, a message and the source URL involved.
 */
using System;

namespace Core.MediaPlayer {
	/// <summary>
	/// Plain data carrier whose constructor copies its four arguments into public fields unchanged,
	/// with no checks.
	/// </summary>
	public class MediaPlayerError {
		public int errorCode;
		public string errorMessage;
		public MediaPlayerCommonError commonError;
		public string sourceURL;

		public MediaPlayerError(MediaPlayerCommonError commonError, int errorCode, string errorMessage, string sourceURL) {
			this.errorCode = errorCode;
			this.errorMessage = errorMessage;
			this.commonError = commonError;
			this.sourceURL = sourceURL;
		}
	}
	public abstract class MediaPlayer : IMediaPlayer {
		// Event handling stuff
		public event PositionChangedEventHandler PositionChangedEvent;
		public event BufferingStartedEventHandler BufferingStartedEvent;
		public event BufferingFinishedEventHandler BufferingFinishedEvent;
		public event PlayStateChangedEventHandler PlayStateChangedEvent;
		/// <summary>
		/// PlaybackInfoChangedEvent reuses the parameterless position-changed delegate type, so
		/// RaisePlaybackInfoChangedEvent raises it with no arguments.
		/// </summary>
		public event PositionChangedEventHandler PlaybackInfoChangedEvent;
		public event ErrorEventHandler ErrorEvent;
		/// <summary>
		/// Each Raise method checks for null first because invoking an event that has no
		/// subscribers would throw a NullReferenceException.
		/// </summary>
		protected void RaisePlayStateChangedEvent(MediaPlayerPlayState playState) {
			if (PlayStateChangedEvent != null) { PlayStateChangedEvent(playState); }
		}
		
		protected void RaiseErrorEvent( MediaPlayerError error ) {
			if( ErrorEvent != null ) { ErrorEvent( error ); }
		}
		
		protected void RaiseBufferingStartedEvent() {
			if (BufferingStartedEvent != null) { BufferingStartedEvent(); }
		}

		protected void RaiseBufferingFinishedEvent() {
		if (BufferingFinishedEvent != null) { BufferingFinishedEvent(); }
		}

		protected void RaisePositionChangedEvent() {
			if (PositionChangedEvent != null) { PositionChangedEvent(); }
		}

		protected void RaisePlaybackInfoChangedEvent() {
			if (PlaybackInfoChangedEvent != null) {
				PlaybackInfoChangedEvent();
			}
		}

		/// <summary>
		/// Assigning null drops every subscribed handler at once, not just one.
		/// </summary>
		protected void ClearPositionChangedEvent() {
			PositionChangedEvent = null;
		}

		protected void ClearPlayStateChangedEvent() {
			PlayStateChangedEvent = null;
		}

		public abstract object GetPlayerObject();

		public abstract MediaPlayerPlayState GetPlayState();
		public abstract double GetDurationOfCurrentMedia();

		public abstract double GetCurrentMediaPosition();
		public abstract void SetCurrentMediaPosition(double position);

		public abstract int GetMediaVolume();
		public abstract void SetMediaVolume(int volume);

		public abstract void SkipForwardBySeconds(double secondsToSkip);

		public abstract void SetMediaUrl(string url);

		public abstract void Play();
		public abstract void Stop();
		public abstract void UnloadMedia();
		public abstract void NativeMediaPlayerErrorEvent(object sender, EventArgs e);
		public abstract void RemovePositionChangeHandler();
		public abstract void RemovePlayStateChangeHandler();
	}
}
