/*
 * Runs sync over real TCP connections on this machine and checks how it fails, plus two forms that
 * drive it. Each test brings up a device with StartDevice, which shuts any earlier one first.
 * Dispose resets the static state the tests share, such as SyncHelper, BackgroundJobManager, the
 * currency manager and the content proxy, and then deletes the temp folder. The first test sends
 * through a relay and forwards the archive to a second device that receives through SyncHelper and
 * imports it. The "Core" collection keeps xUnit from running these tests in parallel with others
 * in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using APICommon.Common;
using Core;
using Core.SyncLogic;
using Xunit;

namespace Sollavan.Tests
{
    /// <summary>
    /// Sending and receiving a sync package over the network (SyncTests covers the folder path): two devices in turn, each an
    /// ApplicationLogic on its own data folder as in SyncTests. Only one device is up at a time, so
    /// the other end of each TCP leg is a bare TransferMethodNetwork on the receiving side's
    /// address (LocalIpAddress: the host name's first IPv4 address, this machine's own), port 13000.
    /// </summary>
    [Collection("Core")]
    public class SyncJobTests : IDisposable
    {
        /// <summary>
        /// Used only for its Folder, whose iso.s3db Dispose hands back to CurrencyManager.
        /// </summary>
        private readonly CoreFixture _fixture;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own random folder,
        /// which Dispose deletes recursively.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sollavan-syncjob-" + Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// Database path of the device that is up, or null when none is, which ShutDevice uses as
        /// its guard.
        /// </summary>
        private string _openDatabase;

        /// <summary>
        /// Calls the private static LocalIpAddress through reflection once; every leg uses the
        /// result both to listen on and to send to.
        /// </summary>
        private static readonly string Address = (string)typeof(TransferMethodNetwork)
            .GetMethod("LocalIpAddress", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

        public SyncJobTests(CoreFixture fixture)
        {
            _fixture = fixture;
        }

        public void Dispose()
        {
            // Shuts the device while its folder still exists; the folder itself is deleted last.
            ShutDevice();
            BackgroundJobManager.CleanupJobNoMessage();
            // Points CurrencyManager back at the fixture's iso.s3db so later tests don't depend on
            // this test's devices.
            Core.CurrencyManager.Setup(new DatabaseManager(Path.Combine(_fixture.Folder, "iso.s3db"), "CurrencyTests"));
            // The same proxy address each device's saved settings name.
            ContentFetcher.SetProxy(new WebProxy("http://127.0.0.1:9"));
            Directory.Delete(_folder, true);
        }

        private ApplicationLogic StartDevice(string name)
        {
            ShutDevice();
            // Each device has its own data folder, but all devices share the one "transfer"
            // folder.
            var environment = new SyncTests.TestEnvironment(Path.Combine(_folder, name), Path.Combine(_folder, "transfer"));
            _openDatabase = Path.Combine(environment.ApplicationDataPath, "sollavan.s3db");
            // Settings are saved before ApplicationLogic is built, so the device starts with them.
            new DataAccessManager(_openDatabase).SaveApplicationSettings(new DLL_Settings { UseProxy = true, ProxyAddress = "127.0.0.1:9", GeoLocationCountryCode = "GB", CurrencyCode = "GBP" });
            // The message callback drops every message.
            return new ApplicationLogic((logic, message) => { }, environment, new SyncTests.IdlePlayer(), null, false, true);
        }

        private void ShutDevice()
        {
            if (_openDatabase != null)
            {
                // The key is built from the same path the device's database was opened with.
                SyncHelper.Cleanup();
                new DatabaseManager(_openDatabase, "DataAccessManager" + _openDatabase).Cleanup();
                _openDatabase = null;
            }
        }

        private static DLL_Track Track(string title)
        {
            // Every field comes from the title, so equal titles give matching tracks; for example,
            // Track("Echo") has artist "Artist Echo" and a USD 1.49 Beatport price.
            var track = new DLL_Track(title, "Artist " + title, "", "Label", new[] { "House" }, new DateTime(2020, 5, 1), "http://previews.example/" + title + ".mp3", "http://covers.example/" + title + ".jpg");
            track.AddSource("Beatport", "http://store.example/" + title);
            track.AddPrice(new DLL_TrackPrice("Beatport", "USD", 1.49, "320 MP3", title));
            return track;
        }

        /// <summary>Starts the device's network receive and returns once it listens.</summary>
        private static Task<bool> ListenThroughSyncHelper()
        {
            var listening = new ManualResetEventSlim();
            // The handler is never unhooked from this static event; messages are checked for null
            // before matching.
            SyncHelper.SyncProgressUpdate += (message, percent) => { if (message != null && message.StartsWith("Waiting for connection")) listening.Set(); };
            // The transfer method is set before the direction and before the receive starts.
            Assert.True(SyncHelper.SetTransferMethod(SyncTransferMethod.Network));
            SyncHelper.SetSyncDirection(SyncDirection.Receive);
            // The receive blocks until a sender connects, so it runs on a task, and the task's
            // bool is what callers wait on.
            var receive = Task.Run(() => SyncHelper.ReceiveAndExtractSync(null));
            // A 20-second bound makes a receive that never listens fail the test instead of
            // hanging it.
            Assert.True(listening.Wait(TimeSpan.FromSeconds(20)));
            return receive;
        }

        [Fact]
        public void ListsSentOverTheNetworkAreImportedOnTheReceivingDevice()
        {
            // Device A ends up with two playlist tracks and one liked track in its shortlist.
            var sender = StartDevice("A");
            sender.AddOrUpdateTracksToPlaylist(new List<DLL_Track> { Track("Aurora"), Track("Copper") }, false);
            sender.LikePlaylistTrack(Track("Echo"), false);

            // The receiving side of the first leg keeps the archive for the second.
            var relay = new TransferMethodNetwork(Directory.CreateDirectory(Path.Combine(_folder, "relay")).FullName);
            var relayListening = new ManualResetEventSlim();
            // Any progress message is taken as the sign that the relay is listening.
            relay.SynchProgressUpdate += (message, percent) => relayListening.Set();
            var relayed = Task.Run(() => relay.ReceiveSynchArchive());
            Assert.True(relayListening.Wait(TimeSpan.FromSeconds(20)));
            Assert.True(SyncHelper.SetTransferMethod(SyncTransferMethod.Network));
            SyncHelper.SetSyncDirection(SyncDirection.Send);
            Assert.True(SyncHelper.SendSync(new List<SyncDataType> { SyncDataType.Playlist, SyncDataType.Shortlist }, Address));
            // Result blocks until the relay holds the whole archive.
            var archive = relayed.Result;

            // Starting B shuts A, so only the relayed archive carries A's data.
            var receiver = StartDevice("B");
            // "Local" is in B's playlist before the import, so its absence afterwards shows that
            // Overwrite replaced the list.
            receiver.AddOrUpdateTracksToPlaylist(new List<DLL_Track> { Track("Local") }, false);
            var received = ListenThroughSyncHelper();
            // Sends from the relay folder, where the archive arrived.
            var forward = new TransferMethodNetwork(Path.Combine(_folder, "relay"));
            forward.SetDestination(Address);
            Assert.True(forward.SendSynchArchive(archive));
            Assert.True(received.Result);
            Assert.Equal(new[] { SyncDataType.Playlist, SyncDataType.Shortlist }, SyncHelper.GetDataTypesFromSelectedPackage().ToArray());
            Assert.True(SyncHelper.ImportPackage(new List<SyncImportAction>
            {
                new SyncImportAction(SyncDataType.Playlist, SynchWriteAction.Overwrite),
                new SyncImportAction(SyncDataType.Shortlist, SynchWriteAction.AppendOrSkip)
            }));

            // Sorted because only the set of titles is checked, not their order.
            Assert.Equal(new[] { "Aurora", "Copper" }, receiver.GetPlaylistArray().Select(t => t.Title).OrderBy(t => t));
            Assert.Equal(new[] { "Echo" }, receiver.GetShortlistArray().Select(t => t.Title));
        }

        [Fact]
        public void SendingToAnAddressWhereNobodyListensFailsWithTheReason()
        {
            // No receive has started, so nothing listens on port 13000 at Address.
            StartDevice("A").AddOrUpdateTracksToPlaylist(new List<DLL_Track> { Track("Aurora") }, false);
            var failures = new List<string>();
            // The delegate is kept in a variable so the same instance can be unhooked in finally.
            SyncHelper.SyncHelperMessageEventHandler recordFailure = failures.Add;
            SyncHelper.ArchiveSendFailed += recordFailure;
            try
            {
                Assert.True(SyncHelper.SetTransferMethod(SyncTransferMethod.Network));
                SyncHelper.SetSyncDirection(SyncDirection.Send);
                Assert.False(SyncHelper.SendSync(new List<SyncDataType> { SyncDataType.Playlist }, Address));
            }
            finally
            {
                SyncHelper.ArchiveSendFailed -= recordFailure;
            }

            // Exactly one failure is reported; the next check requires reason text after the
            // prefix.
            Assert.StartsWith("Send failed, ", Assert.Single(failures));
            Assert.True(failures[0].Length > "Send failed, ".Length);
        }

        [Fact]
        public void CancellingAReceiveThatWaitsForASenderReportsItAndFreesThePort()
        {
            StartDevice("B");
            var failures = new List<string>();
            SyncHelper.SyncHelperMessageEventHandler recordFailure = failures.Add;
            SyncHelper.ArchiveReceiveFailed += recordFailure;
            try
            {
                var received = ListenThroughSyncHelper();
                // The stop is marked while the receive is still waiting for a sender.
                BackgroundJobManager.MarkToStop();
                Assert.False(received.Result);
            }
            finally
            {
                SyncHelper.ArchiveReceiveFailed -= recordFailure;
                // Cleared in finally so later jobs don't start already marked to stop.
                BackgroundJobManager.CleanupJobNoMessage();
            }

            Assert.Equal(new[] { "Receive failed, Synch cancelled" }, failures);
            Assert.False(SyncHelper.PackageCreated);
            // Start throws if the port is still bound, so getting through shows the cancelled
            // receive released it.
            var listener = new TcpListener(IPAddress.Parse(Address), 13000);
            listener.Start();
            listener.Stop();
        }

        [Fact]
        public void CancellingAReceiveWhileTheArchiveArrivesClosesTheArchiveFile()
        {
            StartDevice("B");
            var connected = new ManualResetEventSlim();
            SyncHelper.SyncProgressUpdate += (message, percent) => { if (message == "Connected to a client") connected.Set(); };
            var received = ListenThroughSyncHelper();
            // A real client connects, so the receive gets past waiting and reports "Connected to a
            // client".
            using (var sender = new TcpClient(Address, 13000))
            {
                Assert.True(connected.Wait(TimeSpan.FromSeconds(20)));
                BackgroundJobManager.MarkToStop();
                // The stop is marked first, and then 100 zero bytes give the receive data to read
                // while a stop is pending.
                sender.GetStream().Write(new byte[100], 0, 100);
                Assert.False(received.Result);
            }
            BackgroundJobManager.CleanupJobNoMessage();

            // Exactly one archive file must exist anywhere under the test folder.
            var archive = Directory.GetFiles(_folder, "SollavanExport.ths", SearchOption.AllDirectories).Single();
            // Opening it with FileShare.None throws while any other handle is open, so success
            // shows the receive closed the file.
            new FileStream(archive, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void TheDestinationDialogTakesOnlyAFourPartAddress()
        {
            using (var dialog = new SyncNetworkDestinationDialog(""))
            {
                var input = (TextBox)dialog.Controls.Find("TargetAddressInput", true).Single();
                var ok = (Button)dialog.Controls.Find("OkButton", true).Single();
                // The private key-press handler is invoked directly with '\r' to stand for Enter.
                var keyPress = typeof(SyncNetworkDestinationDialog).GetMethod("TargetAddressInputKeyPress", BindingFlags.NonPublic | BindingFlags.Instance);
                // Three parts, two parts, a part over 255 and a host name each leave OK disabled
                // and Enter leaving TargetAddress empty.
                foreach (var wrong in new[] { "", "10.214.0", "10.1", "10.214.0.256", "host.example.org.x" })
                {
                    input.Text = wrong;
                    Assert.False(ok.Enabled, wrong);
                    keyPress.Invoke(dialog, new object[] { input, new KeyPressEventArgs('\r') });
                    Assert.Equal("", dialog.TargetAddress);
                }

                input.Text = "10.214.0.2";
                Assert.True(ok.Enabled);
                keyPress.Invoke(dialog, new object[] { input, new KeyPressEventArgs('\r') });
                Assert.Equal("10.214.0.2", dialog.TargetAddress);
            }
        }

        [Fact]
        public void EachCheckedDataTypeIsImportedWithTheWriteActionOfTheOverwriteBoxBesideIt()
        {
            StartDevice("B");
            var gui = new SyncGUI();
            try
            {
                // Builds the check boxes without showing the form.
                typeof(SyncGUI).GetMethod("PopulateDataTypeOptions", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gui, null);
                var boxes = gui.Controls.Find("DataTypeOptions", true).Single().Controls.Cast<CheckBox>().ToList();
                // A type's own box carries the type name as its text; its Overwrite box has the
                // text "Overwrite" and the type name as its Name.
                Func<SyncDataType, CheckBox> typeBox = type => boxes.Single(b => b.Text == type.ToString());
                Func<SyncDataType, CheckBox> overwriteBox = type => boxes.Single(b => b.Text == "Overwrite" && b.Name == type.ToString());
                typeBox(SyncDataType.Playlist).Checked = true;
                overwriteBox(SyncDataType.Playlist).Checked = true;
                typeBox(SyncDataType.Shortlist).Checked = true;
                // History's Overwrite box is checked but History itself is not, so History must
                // not appear among the actions.
                overwriteBox(SyncDataType.History).Checked = true;
                // Settings is checked without its Overwrite box, yet the expected result below
                // lists it as Overwrite.
                typeBox(SyncDataType.Settings).Checked = true;

                var actions = gui.GetSelectedImportActions();

                Assert.Equal(new[] { "Playlist Overwrite", "Shortlist AppendOrSkip", "Settings Overwrite" },
                    actions.Select(a => a.DataType + " " + a.WriteAction));
            }
            finally
            {
                // The dialog hooks SyncHelper's static events; unhook it so later jobs don't reach it.
                foreach (var field in typeof(SyncHelper).GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
                {
                    // Null when a field has no handlers; the ?? below turns that into an empty
                    // sequence.
                    var handlers = (Delegate)field.GetValue(null);
                    foreach (var handler in handlers?.GetInvocationList().Where(h => h.Target == gui) ?? Enumerable.Empty<Delegate>())
                    {
                        // The field is re-read before each removal because Delegate.Remove returns
                        // a new delegate instead of changing the old one.
                        field.SetValue(null, Delegate.Remove((Delegate)field.GetValue(null), handler));
                    }
                }
                gui.Dispose();
            }
        }
    }
}
