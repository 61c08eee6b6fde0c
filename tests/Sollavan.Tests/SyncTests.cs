/*
 * Runs a sync between two simulated devices. StartDevice writes settings into a fresh database and
 * builds an ApplicationLogic. SendFromOneDeviceAndImportIntoAnother fills device A, sends a
 * package through the filesystem transfer, then starts device B with its own playlist and imports
 * that package into it. The two facts check B's lists after each write action. Only one device
 * database is tracked at a time, in _openDatabase, so ShutDevice runs before each new device
 * starts and again in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using APICommon.Common;
using Core;
using Core.MediaPlayer;
using Core.SyncLogic;
using Xunit;

namespace Sollavan.Tests
{
    /// <summary>
    /// Two devices in turn, each an ApplicationLogic on its own data folder, set up with a known
    /// country and a proxy on a closed local port so that starting makes no outside request. A
    /// device is shut before the next one starts; the fixture's currency store and proxy are put
    /// back afterwards for the other Core tests.
    /// </summary>
    [Collection("Core")]
    public class SyncTests : IDisposable
    {
        private readonly CoreFixture _fixture;
        /// <summary>
        /// A new Guid per test instance keeps each run's device folders apart; Dispose deletes the
        /// whole tree recursively.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "sollavan-sync-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Database path of the current device, or null when no device is open; ShutDevice reads it
        /// to clean that database up.
        /// </summary>
        private string _openDatabase;

        public SyncTests(CoreFixture fixture)
        {
            _fixture = fixture;
        }

        public void Dispose()
        {
            ShutDevice();
            // CurrencyManager and ContentFetcher are set through static calls, so resetting them
            // here keeps later tests in the Core collection from seeing the device runs' settings.
            CurrencyManager.Setup(new DatabaseManager(Path.Combine(_fixture.Folder, "iso.s3db"), "CurrencyTests"));
            ContentFetcher.SetProxy(new WebProxy("http://127.0.0.1:9"));
            // Runs after ShutDevice has cleaned up the open database, and removes both device
            // folders along with the transfer and usb folders.
            Directory.Delete(_folder, true);
        }

        private ApplicationLogic StartDevice(string name)
        {
            // Closes any previous device first, so _openDatabase never refers to more than one
            // database.
            ShutDevice();
            // Each device gets its own data folder under _folder but shares the transfer root;
            // TestEnvironment adds a per-device subfolder beneath it.
            var environment = new TestEnvironment(Path.Combine(_folder, name), Path.Combine(_folder, "transfer"));
            _openDatabase = Path.Combine(environment.ApplicationDataPath, "sollavan.s3db");
            // Settings are saved before ApplicationLogic is built, so the logic starts with the
            // proxy, country and currency already stored.
            new DataAccessManager(_openDatabase).SaveApplicationSettings(new DLL_Settings { UseProxy = true, ProxyAddress = "127.0.0.1:9", GeoLocationCountryCode = "GB", CurrencyCode = "GBP" });
            // The message callback ignores every message, and the IdlePlayer never plays anything.
            return new ApplicationLogic((logic, message) => { }, environment, new IdlePlayer(), null, false, true);
        }

        private void ShutDevice()
        {
            if (_openDatabase != null)
            {
                // Builds the key "DataAccessManager" plus the database path and calls Cleanup on
                // it; clearing the field afterwards turns a second ShutDevice into a no-op.
                new DatabaseManager(_openDatabase, "DataAccessManager" + _openDatabase).Cleanup();
                _openDatabase = null;
            }
        }

        private static DLL_Track Track(string title, string artist)
        {
            // Every URL is built from the title, so two tracks with the same title and artist
            // carry identical data on either device.
            var track = new DLL_Track(title, artist, "", "Label", new[] { "House" }, new DateTime(2020, 5, 1), "http://previews.example/" + title + ".mp3", "http://covers.example/" + title + ".jpg");
            track.AddSource("Beatport", "http://store.example/" + title);
            track.AddPrice(new DLL_TrackPrice("Beatport", "USD", 1.49, "320 MP3", title));
            return track;
        }

        /// <summary>
        /// Device A sends its playlist, shortlist and filters to a folder; device B, which already
        /// holds a playlist track, receives the archive and imports it with the given write action.
        /// </summary>
        private ApplicationLogic SendFromOneDeviceAndImportIntoAnother(SynchWriteAction writeAction)
        {
            var sender = StartDevice("A");
            // Shared is also added on device B later, which creates the overlap the write actions
            // are tested on; Sent exists only on A.
            sender.AddOrUpdateTracksToPlaylist(new List<DLL_Track> { Track("Shared", "Artist S"), Track("Sent", "Artist A") }, false);
            // The liked track goes into the shortlist, which is why both facts expect just Liked
            // there.
            sender.LikePlaylistTrack(Track("Liked", "Artist L"), false);
            sender.SetFilters(new List<TrackFilter> { new TrackFilter(FilterKey.Artist, "Artist X", FilterType.Equals) });
            // The filter is set and then persisted, both before the package is sent.
            sender.PersistFilters();

            // The Filesystem transfer writes the archive into this folder.
            var destination = Directory.CreateDirectory(Path.Combine(_folder, "usb")).FullName;
            // SyncHelper is called statically, so the transfer method and direction are set again
            // on each device before sending or receiving.
            Assert.True(SyncHelper.SetTransferMethod(SyncTransferMethod.Filesystem));
            SyncHelper.SetSyncDirection(SyncDirection.Send);
            Assert.True(SyncHelper.SendSync(new List<SyncDataType> { SyncDataType.Playlist, SyncDataType.Shortlist, SyncDataType.Filters }, destination));

            // Starting B shuts A, so everything B is meant to receive has to travel through the
            // archive.
            var receiver = StartDevice("B");
            // Local exists only on B and Shared on both, so the write action decides whether Local
            // survives and whether Shared ends up duplicated.
            receiver.AddOrUpdateTracksToPlaylist(new List<DLL_Track> { Track("Local", "Artist B"), Track("Shared", "Artist S") }, false);
            Assert.True(SyncHelper.SetTransferMethod(SyncTransferMethod.Filesystem));
            SyncHelper.SetSyncDirection(SyncDirection.Receive);
            // SollavanExport.ths is the archive name the test expects SendSync to have written
            // into the destination folder.
            Assert.True(SyncHelper.ReceiveAndExtractSync(Path.Combine(destination, "SollavanExport.ths")));
            // The package has to report exactly the three types sent, in the order they were
            // requested.
            Assert.Equal(new[] { SyncDataType.Playlist, SyncDataType.Shortlist, SyncDataType.Filters }, SyncHelper.GetDataTypesFromSelectedPackage().ToArray());
            // The same write action is applied to all three data types.
            Assert.True(SyncHelper.ImportPackage(new List<SyncImportAction>
            {
                new SyncImportAction(SyncDataType.Playlist, writeAction),
                new SyncImportAction(SyncDataType.Shortlist, writeAction),
                new SyncImportAction(SyncDataType.Filters, writeAction)
            }));
            // Clears SyncHelper's package state before the receiver is handed back for assertions.
            SyncHelper.Cleanup();
            return receiver;
        }

        [Fact]
        public void OverwriteReplacesTheReceivingPlaylistWithThePackagedOne()
        {
            var receiver = SendFromOneDeviceAndImportIntoAnother(SynchWriteAction.Overwrite);

            // Overwrite removes B's Local and keeps one Shared. Titles are sorted because the
            // assertion does not depend on playlist order.
            Assert.Equal(new[] { "Sent", "Shared" }, receiver.GetPlaylistArray().Select(t => t.Title).OrderBy(t => t));
            Assert.Equal(new[] { "Liked" }, receiver.GetShortlistArray().Select(t => t.Title));
            // Single also fails if more or fewer than one filter remains on B.
            Assert.Equal("Artist X", receiver.GetFilters().Single().Value);
        }

        [Fact]
        public void AppendOrSkipAddsOnlyTheTracksTheReceiverLacks()
        {
            var receiver = SendFromOneDeviceAndImportIntoAnother(SynchWriteAction.AppendOrSkip);

            // AppendOrSkip keeps Local, adds Sent and skips Shared, which B already holds, giving
            // three titles instead of four.
            Assert.Equal(new[] { "Local", "Sent", "Shared" }, receiver.GetPlaylistArray().Select(t => t.Title).OrderBy(t => t));
            Assert.Equal(new[] { "Liked" }, receiver.GetShortlistArray().Select(t => t.Title));
        }

        internal class TestEnvironment : IEnvironmentSettings
        {
            public TestEnvironment(string dataPath, string tempPath)
            {
                // CreateDirectory leaves an existing folder in place, so the same path returns the
                // same data folder.
                ApplicationDataPath = Directory.CreateDirectory(dataPath).FullName;
                // The temp location is the transfer root plus the device folder's name, giving
                // transfer/A and transfer/B, so sender and receiver never share a package folder.
                SynchPackageTempLocation = Directory.CreateDirectory(Path.Combine(tempPath, Path.GetFileName(dataPath))).FullName;
            }

            public string PlatformIdentifier => "WIN";
            /// <summary>
            /// The update URLs point at the same closed local port as the proxy.
            /// </summary>
            public string LatestVersionUrl => "http://127.0.0.1:9/latest.txt";
            public string LatestPackageUrl => "http://127.0.0.1:9/Sollavan.exe";
            public string TempAppUpdateFilePath => Path.Combine(ApplicationDataPath, "Setup.exe");
            public string CoverArtDirectory => Path.Combine(ApplicationDataPath, "CoverArt");
            public string PreloadDirectory => Path.Combine(ApplicationDataPath, "Preload");
            public List<LockedAppSetting> LockedAppSettings { get; } = new List<LockedAppSetting>();
            public string ApplicationDataPath { get; }
            public string ApplicationInstallPath => AppDomain.CurrentDomain.BaseDirectory;
            public string ApplicationReportPath => ApplicationDataPath;
            public string SynchPackageTempLocation { get; }
            public List<SyncTransferMethod> SyncTransferMethods { get; } = new List<SyncTransferMethod> { SyncTransferMethod.Filesystem, SyncTransferMethod.Network };
            public int MaxTracklistItems => 30000;
            public int MaxSearchResults => 10000;
            public int MinDiskSpaceAllowedInMB => 0;
            public int ExchangeRateStaleThesholdDays => 60;
            public int MaxGetLatestDays => 90;
            public int MinGetLatestDays => 1;
            public int AutoSyncSendHistoryBatchAmount => 500;
            public int AutoSyncMaxTracksInBatchAmount => 250;
            public int AutoSyncActionExpiryDays => 60;
            public int AutoSyncPollIntervalSeconds => 60;
            public int AutoSyncPollMaxActionsPerBatch => 50;
            public bool ConcurrentDatabaseCalls => true;
            public List<string> LegacyCleanupPaths { get; } = new List<string>();
            public bool OverrideOfflineContentRightsRestriction => true;
        }

        /// <summary>A player with nothing loaded; the sync jobs never play.</summary>
        internal class IdlePlayer : IMediaPlayer
        {
            /// <summary>
            /// These events exist only to satisfy IMediaPlayer; no code in this class raises them.
            /// </summary>
            public event PositionChangedEventHandler PositionChangedEvent;
            public event BufferingStartedEventHandler BufferingStartedEvent;
            public event BufferingFinishedEventHandler BufferingFinishedEvent;
            public event PlayStateChangedEventHandler PlayStateChangedEvent;
            public event PositionChangedEventHandler PlaybackInfoChangedEvent;
            public event Core.MediaPlayer.ErrorEventHandler ErrorEvent;
            public object GetPlayerObject() => null;
            public MediaPlayerPlayState GetPlayState() => MediaPlayerPlayState.Ready;
            public double GetDurationOfCurrentMedia() => 0;
            public double GetCurrentMediaPosition() => 0;
            public void SetCurrentMediaPosition(double position) { }
            public int GetMediaVolume() => 0;
            public void SetMediaVolume(int volume) { }
            public void SkipForwardBySeconds(double secondsToSkip) { }
            public void SetMediaUrl(string url) { }
            public void Play() { }
            public void Stop() { }
            public void UnloadMedia() { }
            public void NativeMediaPlayerErrorEvent(object sender, EventArgs e) { }
            public void RemovePositionChangeHandler() { }
            public void RemovePlayStateChangeHandler() { }
        }
    }
}
