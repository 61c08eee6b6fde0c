// Stand-in for AxWMPLib.AxWindowsMediaPlayer (the Windows Media Player ActiveX control): a plain Control that "plays" by a clock over the media's real length.
//
// API provided (the Windows Media Player object model, as far as the stand-in goes):
//   string URL { get; set; }        Setting it loads the media: a local path or file: URL, or an http(s) URL that is first
//                                   downloaded to a temp file (playState wmppsBuffering, Buffering start=true, then start=false).
//                                   With settings.autoStart (default true) it then plays, else it waits in wmppsReady.
//                                   "" unloads, as close() does.
//   IWMPControls Ctlcontrols        play(), pause(), stop() (back to 0), currentPosition (seconds, get/set; setting raises
//                                   PositionChange; set while opening, it is where the media starts), currentPositionString ("mm:ss").
//   IWMPSettings settings           volume (0-100), mute, autoStart.
//   WMPPlayState playState          wmppsUndefined (nothing loaded), wmppsTransitioning (opening), wmppsBuffering, wmppsReady,
//                                   wmppsPlaying, wmppsPaused, wmppsStopped, wmppsMediaEnded.
//   IWMPMedia currentMedia          duration (seconds, real length of the MP3/WAV/AIFF, 0 until opened), durationString,
//                                   sourceURL, name; null when no URL is set.
//   IWMPError Error                 errorCount, get_Item(i).errorCode / .errorDescription, clearErrorQueue().
//   string uiMode                   "full" / "mini" draw a transport bar (click the button to play/pause, the bar to seek);
//                                   "none" / "invisible" draw nothing.
//   void close()                    unloads the media (wmppsUndefined).
//   ISupportInitialize              BeginInit/EndInit: a URL set in between is loaded at EndInit.
// Events, raised on the thread that created the control:
//   PlayStateChange(sender, _WMPOCXEvents_PlayStateChangeEvent e)   e.newState is the (int) WMPPlayState. At the end of the
//                                   media: wmppsMediaEnded, then wmppsStopped (position back to 0).
//   PositionChange(sender, _WMPOCXEvents_PositionChangeEvent e)     e.oldPosition, e.newPosition, on a seek.
//   Buffering(sender, _WMPOCXEvents_BufferingEvent e)               e.start, around a download.
//   ErrorEvent (EventHandler)       after an error is queued in Error (playState then wmppsReady). errorCode 0xC00D001A: the
//                                   source is missing or could not be downloaded; 0xC00D1199: no audio the player can read.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using WMPLib;

namespace AxWMPLib
{
    public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);
    public delegate void _WMPOCXEvents_PositionChangeEventHandler(object sender, _WMPOCXEvents_PositionChangeEvent e);
    public delegate void _WMPOCXEvents_BufferingEventHandler(object sender, _WMPOCXEvents_BufferingEvent e);

    public class _WMPOCXEvents_PlayStateChangeEvent
    {
        public int newState;

        public _WMPOCXEvents_PlayStateChangeEvent(int newState)
        {
            this.newState = newState;
        }
    }

    public class _WMPOCXEvents_PositionChangeEvent
    {
        public double oldPosition;
        public double newPosition;

        public _WMPOCXEvents_PositionChangeEvent(double oldPosition, double newPosition)
        {
            this.oldPosition = oldPosition;
            this.newPosition = newPosition;
        }
    }

    public class _WMPOCXEvents_BufferingEvent
    {
        public bool start;

        public _WMPOCXEvents_BufferingEvent(bool start)
        {
            this.start = start;
        }
    }

    public class AxWindowsMediaPlayer : Control, ISupportInitialize
    {
        private const int ErrorSourceNotFound = unchecked((int)0xC00D001A);
        private const int ErrorUnreadableMedia = unchecked((int)0xC00D1199);
        private const int ButtonWidth = 40;

        private readonly object _lock = new object();
        private readonly SynchronizationContext _context;
        /// <summary>
        /// The media's end is detected, and the bar redrawn, only on these 250 ms ticks. So in this
        /// stub wmppsMediaEnded can come up to a quarter second after the clock passes the
        /// duration. Windows Media Player instead reports the end when the audio actually finishes.
        /// </summary>
        private readonly System.Windows.Forms.Timer _clock = new System.Windows.Forms.Timer { Interval = 250 };
        private readonly Stopwatch _playingFor = new Stopwatch();
        private readonly PlayerControls _controls;
        private readonly PlayerSettings _settings = new PlayerSettings();
        private readonly ErrorQueue _errors = new ErrorQueue();
        private Media _media;
        private WMPPlayState _playState = WMPPlayState.wmppsUndefined;
        private double _position;
        private int _loadGeneration;
        private bool _playWhenOpened;
        private bool _initialising;
        private string _urlSetWhileInitialising;
        private string _uiMode = "full";

        public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;
        public event _WMPOCXEvents_PositionChangeEventHandler PositionChange;
        public event _WMPOCXEvents_BufferingEventHandler Buffering;
        public event EventHandler ErrorEvent;

        public AxWindowsMediaPlayer()
        {
            _context = SynchronizationContext.Current ?? new SynchronizationContext();
            _controls = new PlayerControls(this);
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = Color.FromArgb(32, 32, 32);
            ForeColor = Color.Gainsboro;
            _clock.Tick += HandleClockTick;
            _clock.Start();
        }

        #region Properties

        public string URL
        {
            get
            {
                lock (_lock)
                {
                    return _media == null ? "" : _media.sourceURL;
                }
            }
            set
            {
                if (_initialising)
                {
                    _urlSetWhileInitialising = value ?? "";
                    return;
                }

                Load(value ?? "");
            }
        }

        public IWMPControls Ctlcontrols
        {
            get { return _controls; }
        }

        public IWMPSettings settings
        {
            get { return _settings; }
        }

        public WMPPlayState playState
        {
            get
            {
                lock (_lock)
                {
                    return _playState;
                }
            }
        }

        public IWMPMedia currentMedia
        {
            get
            {
                lock (_lock)
                {
                    return _media;
                }
            }
        }

        public IWMPError Error
        {
            get { return _errors; }
        }

        public string uiMode
        {
            get { return _uiMode; }
            set
            {
                _uiMode = value;
                Invalidate();
            }
        }

        #endregion

        #region Methods

        public void close()
        {
            Load("");
        }

        public void BeginInit()
        {
            _initialising = true;
        }

        public void EndInit()
        {
            _initialising = false;

            if (_urlSetWhileInitialising != null)
            {
                string url = _urlSetWhileInitialising;
                _urlSetWhileInitialising = null;
                Load(url);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _clock.Dispose();
                lock (_lock)
                {
                    _loadGeneration++;
                    ReleaseMedia();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Loading

        private void Load(string url)
        {
            int generation;

            lock (_lock)
            {
                generation = ++_loadGeneration;
                ReleaseMedia();
                _media = url.Length == 0 ? null : new Media(url);
                _position = 0;
                _playWhenOpened = _settings.autoStart;
            }

            if (url.Length == 0)
            {
                ChangeState(WMPPlayState.wmppsUndefined);
                return;
            }

            ChangeState(WMPPlayState.wmppsTransitioning);
            ThreadPool.QueueUserWorkItem(state => Open(url, generation));
        }

        /// <summary>Runs on a worker thread: fetches an http(s) source, then reads the media's length.</summary>
        private void Open(string url, int generation)
        {
            Uri uri;
            string path = url;
            string download = null;

            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                download = Path.Combine(Path.GetTempPath(), "wmp-" + Guid.NewGuid().ToString("N") + Path.GetExtension(uri.AbsolutePath));
                Post(generation, () =>
                {
                    ChangeState(WMPPlayState.wmppsBuffering);
                    RaiseBuffering(true);
                });

                // The whole file is downloaded before the media opens, so nothing plays until the
                // download is complete. Windows Media Player instead streams an http(s) source and
                // starts playing while it is still arriving.
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        client.DownloadFile(APICommon.ApiUtils.StandInUri(uri), download);
                    }
                }
                catch (WebException e)
                {
                    DeleteFile(download);
                    Post(generation, () => Fail(ErrorSourceNotFound, "Cannot download " + url + ": " + e.Message));
                    return;
                }

                path = download;
                Post(generation, () => RaiseBuffering(false));
            }
            else if (uri != null && uri.IsFile)
            {
                path = uri.LocalPath;
            }

            if (!File.Exists(path))
            {
                Post(generation, () => Fail(ErrorSourceNotFound, "Cannot find the file " + url));
                return;
            }

            double seconds;
            try
            {
                // Only WAV, AIFF and MPEG audio frames give a length here. Any other format,
                // including video or WMA that Windows Media Player would play, is queued as the
                // unreadable-media error.
                seconds = MediaLength.ReadSeconds(path);
            }
            catch (Exception e) when (e is InvalidDataException || e is IOException || e is UnauthorizedAccessException)
            {
                DeleteFile(download);
                Post(generation, () => Fail(ErrorUnreadableMedia, "Cannot play " + url + ": " + e.Message));
                return;
            }

            _context.Post(state =>
            {
                bool play;
                lock (_lock)
                {
                    if (generation != _loadGeneration)
                    {
                        DeleteFile(download);
                        return;
                    }

                    _media.Opened(seconds, download);
                    play = _playWhenOpened;
                }

                if (play)
                {
                    StartPlaying();
                }
                else
                {
                    ChangeState(WMPPlayState.wmppsReady);
                }
            }, null);
        }

        private void Fail(int errorCode, string description)
        {
            _errors.Add(new ErrorItem(errorCode, description));

            if (ErrorEvent != null)
            {
                ErrorEvent(this, EventArgs.Empty);
            }

            ChangeState(WMPPlayState.wmppsReady);
        }

        /// <summary>Caller holds the lock.</summary>
        private void ReleaseMedia()
        {
            _playingFor.Reset();
            if (_media != null)
            {
                DeleteFile(_media.DownloadedFile);
            }
        }

        private static void DeleteFile(string path)
        {
            try
            {
                if (path != null)
                {
                    File.Delete(path);
                }
            }
            catch (IOException)
            {
                // A file still held open elsewhere is left in the temp folder.
            }
        }

        #endregion

        #region Playing

        private double Position
        {
            get
            {
                double position = _position + _playingFor.Elapsed.TotalSeconds;
                return _media == null ? 0 : Math.Min(position, _media.duration);
            }
        }

        private void Play()
        {
            lock (_lock)
            {
                if (_media == null || _playState == WMPPlayState.wmppsPlaying)
                {
                    return;
                }
                if (!_media.IsOpen)
                {
                    _playWhenOpened = true;
                    return;
                }
            }

            StartPlaying();
        }

        private void StartPlaying()
        {
            lock (_lock)
            {
                _playingFor.Restart();
            }

            ChangeState(WMPPlayState.wmppsPlaying);
        }

        private void Pause()
        {
            lock (_lock)
            {
                if (_playState != WMPPlayState.wmppsPlaying)
                {
                    return;
                }

                _position = Position;
                _playingFor.Reset();
            }

            ChangeState(WMPPlayState.wmppsPaused);
        }

        private void Stop()
        {
            lock (_lock)
            {
                _playWhenOpened = false;
                if (_media == null || !_media.IsOpen || _playState == WMPPlayState.wmppsStopped)
                {
                    return;
                }

                _position = 0;
                _playingFor.Reset();
            }

            ChangeState(WMPPlayState.wmppsStopped);
        }

        private void Seek(double seconds)
        {
            double oldPosition;
            double newPosition;

            lock (_lock)
            {
                if (_media != null && !_media.IsOpen)
                {
                    // As Windows Media Player does, a position set while the media opens is where it starts.
                    _position = Math.Max(0, seconds);
                    return;
                }
                if (_media == null)
                {
                    return;
                }

                oldPosition = Position;
                newPosition = Math.Max(0, Math.Min(seconds, _media.duration));
                _position = newPosition;
                if (_playingFor.IsRunning)
                {
                    _playingFor.Restart();
                }
            }

            _context.Post(state =>
            {
                if (PositionChange != null)
                {
                    PositionChange(this, new _WMPOCXEvents_PositionChangeEvent(oldPosition, newPosition));
                }
            }, null);
            Redraw();
        }

        private void HandleClockTick(object sender, EventArgs e)
        {
            bool ended = false;

            lock (_lock)
            {
                if (_playState == WMPPlayState.wmppsPlaying && Position >= _media.duration)
                {
                    ended = true;
                    _position = 0;
                    _playingFor.Reset();
                }
            }

            if (ended)
            {
                ChangeState(WMPPlayState.wmppsMediaEnded);
                ChangeState(WMPPlayState.wmppsStopped);
            }
            else if (playState == WMPPlayState.wmppsPlaying)
            {
                Invalidate();
            }
        }

        private void ChangeState(WMPPlayState state)
        {
            lock (_lock)
            {
                _playState = state;
            }

            _context.Post(s =>
            {
                if (PlayStateChange != null)
                {
                    PlayStateChange(this, new _WMPOCXEvents_PlayStateChangeEvent((int)state));
                }
            }, null);
            Redraw();
        }

        private void RaiseBuffering(bool start)
        {
            if (Buffering != null)
            {
                Buffering(this, new _WMPOCXEvents_BufferingEvent(start));
            }
        }

        /// <summary>Runs the action on the control's thread unless another URL has been set meanwhile.</summary>
        private void Post(int generation, Action action)
        {
            _context.Post(state =>
            {
                if (generation == _loadGeneration)
                {
                    action();
                }
            }, null);
        }

        private void Redraw()
        {
            _context.Post(state => Invalidate(), null);
        }

        private static string FormatTime(double seconds)
        {
            TimeSpan time = TimeSpan.FromSeconds(Math.Floor(seconds));
            return string.Format("{0:00}:{1:00}", (int)time.TotalMinutes, time.Seconds);
        }

        #endregion

        #region Drawing

        private bool DrawsTransportBar
        {
            get { return _uiMode != "none" && _uiMode != "invisible"; }
        }

        private Rectangle ProgressBounds
        {
            get { return new Rectangle(ButtonWidth + 8, ClientSize.Height - 14, Math.Max(0, ClientSize.Width - ButtonWidth - 16), 6); }
        }

        /// <summary>
        /// Only the transport bar is drawn. This stub shows no video or visualisation in the
        /// control, whereas Windows Media Player renders video into it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!DrawsTransportBar)
            {
                return;
            }

            WMPPlayState state;
            double position;
            double duration;
            string name;
            lock (_lock)
            {
                state = _playState;
                position = Position;
                duration = _media == null ? 0 : _media.duration;
                name = _media == null ? "" : _media.name;
            }

            Graphics graphics = e.Graphics;
            int middle = ClientSize.Height / 2;
            using (Brush brush = new SolidBrush(ForeColor))
            {
                if (state == WMPPlayState.wmppsPlaying)
                {
                    graphics.FillRectangle(brush, 12, middle - 8, 5, 16);
                    graphics.FillRectangle(brush, 21, middle - 8, 5, 16);
                }
                else
                {
                    graphics.FillPolygon(brush, new[] { new Point(13, middle - 9), new Point(13, middle + 9), new Point(28, middle) });
                }

                string text = string.Format("{0}   {1} / {2}", name, FormatTime(position), FormatTime(duration));
                graphics.DrawString(text, Font, brush, ButtonWidth + 8, Math.Max(2, middle - Font.Height));
            }

            Rectangle bar = ProgressBounds;
            graphics.FillRectangle(Brushes.DimGray, bar);
            if (duration > 0)
            {
                graphics.FillRectangle(Brushes.SteelBlue, bar.X, bar.Y, (int)(bar.Width * position / duration), bar.Height);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (!DrawsTransportBar || e.Button != MouseButtons.Left)
            {
                return;
            }

            Rectangle bar = ProgressBounds;
            if (e.X < ButtonWidth)
            {
                if (playState == WMPPlayState.wmppsPlaying)
                {
                    Pause();
                }
                else
                {
                    Play();
                }
            }
            else if (e.X >= bar.Left && e.X <= bar.Right && e.Y >= bar.Top - 6 && currentMedia != null && bar.Width > 0)
            {
                Seek(currentMedia.duration * (e.X - bar.Left) / bar.Width);
            }
        }

        #endregion

        #region Player objects

        private class PlayerControls : IWMPControls
        {
            private readonly AxWindowsMediaPlayer _player;

            public PlayerControls(AxWindowsMediaPlayer player)
            {
                _player = player;
            }

            public void play()
            {
                _player.Play();
            }

            public void pause()
            {
                _player.Pause();
            }

            public void stop()
            {
                _player.Stop();
            }

            public double currentPosition
            {
                get
                {
                    lock (_player._lock)
                    {
                        return _player.Position;
                    }
                }
                set { _player.Seek(value); }
            }

            public string currentPositionString
            {
                get { return FormatTime(currentPosition); }
            }
        }

        private class PlayerSettings : IWMPSettings
        {
            private int _volume = 50;

            /// <summary>
            /// Volume and mute are only stored in this stub, because no sound is output at all.
            /// Windows Media Player plays the audio at this level and silences it when mute is set.
            /// </summary>
            public int volume
            {
                get { return _volume; }
                set { _volume = Math.Max(0, Math.Min(100, value)); }
            }

            public bool mute { get; set; }

            public bool autoStart { get; set; } = true;
        }

        private class Media : IWMPMedia
        {
            public Media(string url)
            {
                sourceURL = url;
            }

            public double duration { get; private set; }

            public string durationString
            {
                get { return IsOpen ? FormatTime(duration) : ""; }
            }

            public string sourceURL { get; private set; }

            public string name
            {
                get
                {
                    Uri uri;
                    string path = Uri.TryCreate(sourceURL, UriKind.Absolute, out uri) ? uri.AbsolutePath : sourceURL;
                    return Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(path.Replace('\\', '/')));
                }
            }

            public bool IsOpen { get; private set; }

            public string DownloadedFile { get; private set; }

            public void Opened(double seconds, string downloadedFile)
            {
                duration = seconds;
                DownloadedFile = downloadedFile;
                IsOpen = true;
            }
        }

        private class ErrorItem : IWMPErrorItem
        {
            public ErrorItem(int errorCode, string errorDescription)
            {
                this.errorCode = errorCode;
                this.errorDescription = errorDescription;
            }

            public int errorCode { get; private set; }
            public string errorDescription { get; private set; }
        }

        private class ErrorQueue : IWMPError
        {
            private readonly List<IWMPErrorItem> _items = new List<IWMPErrorItem>();

            public int errorCount
            {
                get
                {
                    lock (_items)
                    {
                        return _items.Count;
                    }
                }
            }

            public IWMPErrorItem get_Item(int dwIndex)
            {
                lock (_items)
                {
                    return _items[dwIndex];
                }
            }

            public void clearErrorQueue()
            {
                lock (_items)
                {
                    _items.Clear();
                }
            }

            public void Add(IWMPErrorItem item)
            {
                lock (_items)
                {
                    _items.Add(item);
                }
            }
        }

        #endregion
    }
}
