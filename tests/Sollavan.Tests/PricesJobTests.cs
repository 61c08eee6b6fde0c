/*
 * Exercises price rechecks, currency handling, cart building, tagging and statistics against
 * ApplicationLogic and the static helpers it shares: ShoppingCartHelper, CurrencyManager, ApiUtils
 * and ActionManager. Start stores a country and currency before the app opens unless given null,
 * in which case the app resolves them itself through the fixture server. Accurate converts any
 * price into the user's currency and preferred format through its own store, so prices from
 * different stores compare on one scale. Tests that repoint shared static state (the currency
 * database, the API root, the tagging event) put it back in Dispose or a finally block, so later
 * tests in the collection see the fixture's setup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using APICommon;
using APICommon.Common;
using Core;
using Core.ActionTracking;
using Core.ShoppingCartLogic;
using Xunit;
using CurrencyManager = Core.CurrencyManager;

namespace Sollavan.Tests
{
    /// <summary>
    /// The price and purchase jobs (recheck prices, geo-location and currency, buy the Shortlist, tag a
    /// purchased file, statistics) through ApplicationLogic as MainGUI creates it: Sollavan.EnvironmentSettings
    /// on a fresh data folder (XDG_DATA_HOME), the program's media player and audio service, and the stand-in
    /// server for the stores, the product API, geo-IP and the exchange-rate feed.
    /// </summary>
    [Collection("Core")]
    public class PricesJobTests : IClassFixture<StandInFixture>, IDisposable
    {
        /// <summary>
        /// Supplied by the "Core" collection; its Folder holds the fixture's iso.s3db, and its
        /// WriteFile creates scratch files.
        /// </summary>
        private readonly CoreFixture _core;
        private readonly StandInFixture _standIn;
        /// <summary>
        /// A new JobFolder for each test instance; the purchase test makes its "purchased" and
        /// "tagged" folders inside it.
        /// </summary>
        private readonly JobFolder _folder = new JobFolder("prices");
        /// <summary>
        /// Shut without keep sets this back to null, and Start sets it again from the environment.
        /// </summary>
        private string _database;

        public PricesJobTests(CoreFixture core, StandInFixture standIn)
        {
            _core = core;
            _standIn = standIn;
        }

        /// <summary>
        /// The database is released before its folder goes, and CurrencyManager gets the fixture's
        /// currency database back after tests that set up their own.
        /// </summary>
        public void Dispose()
        {
            Shut();
            _folder.Dispose();
            CurrencyManager.Setup(new DatabaseManager(Path.Combine(_core.Folder, "iso.s3db"), "CurrencyTests"));
        }

        /// <summary>Starts the program's logic on the data folder; a known country and currency are stored first unless null.</summary>
        private ApplicationLogic Start(string country = "GB", string currency = "GBP")
        {
            Shut();
            var environment = new EnvironmentSettings();
            _database = Path.Combine(environment.ApplicationDataPath, "sollavan.s3db");
            // With country null nothing is written, so the app has to resolve country and currency
            // itself. Otherwise the settings are written even when the file exists, so a later
            // Start with the defaults resets country and currency but keeps tracks and prices.
            if (country != null)
            {
                Directory.CreateDirectory(environment.ApplicationDataPath);
                new DataAccessManager(_database).SaveApplicationSettings(new DLL_Settings { GeoLocationCountryCode = country, CurrencyCode = currency });
                // keep: true releases the database used for writing but keeps the path for the
                // next Shut.
                Shut(keep: true);
            }
            ContentFetcher.SetProxy(null);
            return new ApplicationLogic((logic, message) => { }, environment, new WinMediaPlayer("WindowsMediaPlayer", 1), new WinAudioService(), false, true);
        }

        private void Shut(bool keep = false)
        {
            if (_database != null)
            {
                new DatabaseManager(_database, "DataAccessManager" + _database).Cleanup();
                if (!keep) _database = null;
            }
        }

        private static void WaitForJob()
        {
            // Waits at most two minutes and returns at once when no job is active; the Join result
            // is not checked.
            BackgroundJobManager.ActiveJob?.Join(TimeSpan.FromMinutes(2));
        }

        /// <summary>Shortlists the first popular tracks of the stand-in's product API, as the Popular Now dig does.</summary>
        private static List<DLL_Track> ShortlistPopular(ApplicationLogic app, int count)
        {
            // The empty genre list and 0 go straight to the product API call; Take keeps the first
            // count tracks it returns.
            var tracks = ApiUtils.GetPopularTracks(new List<string>(), 0, ApplicationLogic.ApplicationInstanceId).Tracks.Take(count).ToList();
            // Each like must return true; the tracks are then read back through GetShortlistArray.
            Assert.All(tracks, t => Assert.True(app.LikePlaylistTrack(t, true)));
            return tracks;
        }

        private static DLL_Track UnknownTrack()
        {
            // The catalogue has no such track, yet it has one store source and one USD price;
            // rechecks find nothing for it, and StoreCanSellTrack refuses it.
            var track = new DLL_Track("Nothing Here (Original Mix)", "Nobody Known", "", "No Label", new[] { "House" }, DateTime.Today, "http://previews.example/none.mp3", "");
            track.AddSource("Beatport", "http://www.beatport.com/track/nothing-here/1");
            track.AddPrice(new DLL_TrackPrice("Beatport", "USD", 1.49, "320 MP3", "1"));
            return track;
        }

        private static double Accurate(ApplicationLogic app, DLL_TrackPrice price)
        {
            // Reads the stored lossless preference and currency, so the result is in the user's
            // currency and format.
            var settings = app.GetApplicationSettings();
            return app.GetDatasourceManager().GetRegisteredDatasourceByName(price.Source).BuildAccuratePrice(price, settings.bPreferredFormatIsLossless, settings.CurrencyCode);
        }

        [Fact]
        public void RecheckPricesStoresTheCheapestStorePriceInTheUsersCurrency()
        {
            var app = Start();
            // One track is shortlisted without a preview; the stores' one is taken.
            var tracks = ApiUtils.GetPopularTracks(new List<string>(), 0, ApplicationLogic.ApplicationInstanceId).Tracks.Take(2).ToList();
            // Only the first track loses its preview, so the recheck must fill it from a store's
            // result.
            tracks[0].PreviewURL = null;
            Assert.All(tracks, t => Assert.True(app.LikePlaylistTrack(t, true)));
            var progress = new List<int>();
            // Only percentages are kept here; the second argument is each step's result.
            app.RecheckPricesProgressEvent += (percent, result) => progress.Add(percent);

            app.RecheckPrices();
            WaitForJob();

            var recheckStores = app.GetDatasourceManager().GetRegisteredDatasourcesForRecheckingPrices(true).Select(d => d.GetName()).ToList();
            // The report count is the two shortlisted tracks times the rechecking stores: with 5
            // stores, 10 reports, the last at 100.
            Assert.Equal(2 * recheckStores.Count, progress.Count);
            Assert.Equal(100, progress.Last());
            var settings = app.GetApplicationSettings();
            var rechecked = app.GetShortlistArray();
            foreach (var track in rechecked)
            {
                Assert.False(string.IsNullOrEmpty(track.PreviewURL));
                // Each track must carry prices from more than two distinct rechecking stores.
                Assert.True(track.Prices.Select(p => p.Source).Distinct().Count(recheckStores.Contains) > 2);
                // The cheapest price in pounds, the seeded currency, is taken among prices in the
                // preferred format; every matching price, converted the same way, must cost at
                // least as much.
                var cheapest = app.GetDatasourceManager().GetCheapestAccuratePrice(track, settings.bPreferredFormatIsLossless, "GBP", false);
                Assert.All(track.Prices.Where(p => Utils.TrackFormatMatches(p.Format, settings.bPreferredFormatIsLossless)), p => Assert.True(Accurate(app, cheapest) <= Accurate(app, p)));
            }

            // Stored: a new start reads the same prices back.
            var restarted = Start();
            // Start reseeds country and currency but leaves the file, so the reloaded shortlist
            // shows whether the rechecked prices were written; counts are compared track by track,
            // in order.
            restarted.LoadTrackListData();
            WaitForJob();
            Assert.Equal(rechecked.Select(t => t.Prices.Count), restarted.GetShortlistArray().Select(t => t.Prices.Count));
        }

        [Fact]
        public void ATrackNoStoreSellsKeepsItsPricesAndReportsWarnings()
        {
            var app = Start();
            var unknown = UnknownTrack();
            Assert.True(app.LikePlaylistTrack(unknown, true));
            var results = new List<JobActionResult>();
            app.RecheckPricesProgressEvent += (percent, result) => results.Add(result);

            // Rechecks only the given list, which here is the one unknown track.
            app.RecheckPrices(app.GetShortlistArray());
            WaitForJob();

            Assert.NotEmpty(results);
            // Every report is a warning, and the track keeps its single original price.
            Assert.All(results, r => Assert.Equal(JobActionResult.Warning, r));
            Assert.Equal(new[] { "Beatport" }, app.GetShortlistArray().Single().Prices.Select(p => p.Source));
        }

        [Fact]
        public void FirstStartResolvesCountryAndCurrencyAndSettingsConvertThePrices()
        {
            // Maps the loopback address, where the fixture's geo-IP sees this process, to one
            // country before a start with nothing stored.
            _standIn.Server.Catalogue.AddCountry("127.0.0.1", "DE", "Germany");
            var app = Start(country: null);

            var settings = app.GetApplicationSettings();
            Assert.Equal("DE", settings.GeoLocationCountryCode);
            // The currency follows from the resolved country.
            Assert.Equal("EUR", settings.CurrencyCode);
            // EUR rates come from the stand-in's feed (a dollar buys 0.79 GBP and 0.92 EUR).
            Assert.Equal(0.8587, CurrencyManager.ConvertPriceToCurrency(1, "EUR", "GBP"), 4);
            // A refresh time within the last five minutes shows the rates were fetched during
            // start.
            Assert.True(CurrencyManager.ExchangeRatesLastRefreshed("EUR") > DateTime.Now.AddMinutes(-5));

            // Settings > General: the currency changes to US dollars; the prices shown follow.
            var price = new DLL_TrackPrice("Beatport", "EUR", 2.00, "320 MP3", "1");
            // Two euros in the user's currency, still euros at this point, before the currency
            // changes.
            var inEuro = Accurate(app, price);
            using (var gui = new SettingsGUI(app))
            {
                var currencies = (ComboBox)gui.Controls.Find("CurrencyComboBox", true).Single();
                currencies.SelectedItem = currencies.Items.Cast<DropDownOption>().Single(o => o.Value == "USD");
                // The OK handler is private, so it is invoked by reflection with a null sender; it
                // saves the choice and sets InternationalSettingsChanged.
                typeof(SettingsGUI).GetMethod("OkButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gui, new object[] { null, EventArgs.Empty });
                Assert.True(gui.InternationalSettingsChanged);
            }
            // These two calls follow the dialog so the app takes up the new currency and its
            // rates.
            app.SetupGeoLocation();
            app.RefreshExchangeRates();
            Assert.Equal("USD", app.GetApplicationSettings().CurrencyCode);
            // Converting to dollars multiplies by 1 / 0.92 ≈ 1.087, so the two euros cost about
            // 2.174 dollars.
            Assert.Equal(inEuro * 1.087, Accurate(app, price), 3);

            // The country is resolved once: a later start keeps the stored one.
            _standIn.Server.Catalogue.AddCountry("127.0.0.1", "US", "United States");
            // A new start with nothing seeded still reports the first country, even though the
            // lookup now maps the address to another.
            Assert.Equal("DE", Start(country: null).GetApplicationSettings().GeoLocationCountryCode);
        }

        [Fact]
        public void ExchangeRatesAreRefetchedOnlyWhenOlderThanAWeekOrAMinuteWhenForced()
        {
            // A uniquely named copy of the shipped currency database, so the rows inserted below
            // touch no other test's data.
            var iso = Path.Combine(_core.Folder, "rates-" + Guid.NewGuid().ToString("N") + ".s3db");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "iso.s3db"), iso);
            var database = new DatabaseManager(iso, "PricesRates");
            CurrencyManager.Setup(database);
            // Each row has a rate of 1 and a chosen LastRefreshed, written in the database's own
            // date format.
            database.PrepareStatement("Rate", "insert into ExchangeRates (SourceCode, TargetCode, Rate, LastRefreshed) values (@S, 'EUR', 1, @When)");
            database.ExecutePreparedNonQuery("Rate", new Dictionary<string, object> { { "S", "AUD" }, { "When", DatabaseManager.DateTimeToStringForDB(DateTime.Now.AddDays(-8)) } });
            database.ExecutePreparedNonQuery("Rate", new Dictionary<string, object> { { "S", "JPY" }, { "When", DatabaseManager.DateTimeToStringForDB(DateTime.Now.AddDays(-6)) } });

            // Eight days old is stale and six days is not unless forced; a currency with no row at
            // all is stale.
            Assert.True(CurrencyManager.AreExchangeRatesStale("AUD", false));
            Assert.False(CurrencyManager.AreExchangeRatesStale("JPY", false));
            Assert.True(CurrencyManager.AreExchangeRatesStale("JPY", true));
            Assert.True(CurrencyManager.AreExchangeRatesStale("CNY", false));

            ContentFetcher.SetProxy(null);
            // The six-day rate is not fetched again, so the stored 1 stays.
            CurrencyManager.RefreshExchangeRates("JPY", false);
            Assert.Equal("1", database.ExecuteScalar("select Rate from ExchangeRates where SourceCode = 'JPY' and TargetCode = 'EUR'"));
            CurrencyManager.RefreshExchangeRates("AUD", false);
            // The eight-day rate is replaced from the feed. The scalar comes back as text and is
            // parsed with the invariant culture, so a decimal-comma culture cannot misread it.
            Assert.Equal(0.6053, double.Parse(database.ExecuteScalar("select Rate from ExchangeRates where SourceCode = 'AUD' and TargetCode = 'EUR'"), System.Globalization.CultureInfo.InvariantCulture), 4);
            database.Cleanup();
        }

        [Fact]
        public void TheShortlistIsSplitIntoStoreCartsAndAStoreCartIsSentToTheProductApi()
        {
            var app = Start();
            ShortlistPopular(app, 3);
            // Rechecking first gives every track current prices and records the recheck time.
            app.RecheckPrices();
            WaitForJob();

            // False lets the purchase go on; a later test shows true for a shortlist no store can
            // sell.
            Assert.False(ShoppingCartHelper.DoTrackChecks());
            // The recheck is recorded, so the cart's check does not ask for another one.
            Assert.True(ActionManager.GetLastRecheckPricesAction() > DateTime.Now.AddMinutes(-5));
            var carts = ShoppingCartHelper.GetStoreCartData();
            // Only stores able to take purchases get a cart.
            Assert.All(carts, c => Assert.True(app.GetDatasourceManager().GetRegisteredDatasourceByName(c.Name).CanPurchase()));
            // Every shortlist track lies in the cart of the store selling it cheapest.
            var settings = app.GetApplicationSettings();
            foreach (var track in app.GetShortlistArray())
            {
                var cheapest = app.GetDatasourceManager().GetCheapestAccuratePrice(track, settings.bPreferredFormatIsLossless, settings.CurrencyCode, true);
                // Each track must sit in exactly one cart's CheapestTracks: the cart of the store
                // with its cheapest accurate price.
                Assert.Equal(new[] { cheapest.Source }, carts.Where(c => c.CheapestTracks.Contains(track)).Select(c => c.Name));
            }
            var cart = carts.First(c => c.CheapestTracks.Count > 0);
            Assert.True(cart.AveragePrice > 0);

            // A track moves only to a store with a price in the preferred format.
            var elsewhere = carts.First(c => c.Name != cart.Name && c.AvailableTracks.Contains(cart.CheapestTracks[0]));
            // Another cart that also lists the first track must be able to sell it, while the
            // unknown track is refused.
            Assert.True(ShoppingCartHelper.StoreCanSellTrack(elsewhere.Name, cart.CheapestTracks[0]));
            Assert.False(ShoppingCartHelper.StoreCanSellTrack(elsewhere.Name, UnknownTrack()));

            // Sends the cart to the product API under the app's instance id and the helper's cart
            // id.
            var sent = ApiUtils.SendCartData(new AddToStoreViaWebsiteCartData { AppId = ApplicationLogic.ApplicationInstanceId, CartId = ShoppingCartHelper.CartID, StoreKey = cart.Name, Tracks = cart.CheapestTracks });
            Assert.True(sent.Successful);
            // The fixture server records each cart it receives; the last must match the store and
            // the track titles, in order.
            var received = _standIn.Server.ProductApi.Carts.Last();
            Assert.Equal(cart.Name, received.StoreKey);
            Assert.Equal(cart.CheapestTracks.Select(t => t.Title), received.Tracks.Select(t => t.Title));
        }

        /// <summary>A store whose cart takes its adds by GET outside the browser is sent the add request.</summary>
        [Fact]
        public void AStoreCartThatAddsByGetOutsideTheBrowserIsSentTheAdd()
        {
            var app = Start();
            var store = app.GetDatasourceManager().GetRegisteredDatasourceByName("Beatport");
            // Both flags are cleared, so the add goes out as a GET from the program rather than as
            // a POST or through a browser.
            store.AddToCartIsPost = false;
            store.AddToCartInBrowser = false;
            // Port 0 lets the system pick a free loopback port; ApiUtils is pointed at it so the
            // add request arrives at this listener.
            var storeSide = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            storeSide.Start();
            ApiUtils.SetStandInRoot("http://127.0.0.1:" + ((IPEndPoint)storeSide.LocalEndpoint).Port);
            string request;
            try
            {
                ShoppingCartHelper.SetStore("Beatport", new List<DLL_Track> { UnknownTrack() });
                ShoppingCartHelper.AddTracksToStoreCart();
                var accepted = storeSide.AcceptTcpClientAsync();
                // Fails with "no add request" if no connection arrives within 20 seconds.
                Assert.True(accepted.Wait(TimeSpan.FromSeconds(20)), "no add request");
                using (var client = accepted.Result)
                {
                    var stream = client.GetStream();
                    // Only the request line is read, since method and path are all the test
                    // checks.
                    request = new StreamReader(stream).ReadLine();
                    // A minimal 200 reply with no body and Connection: close lets the program's
                    // request complete, so the buy stage can advance.
                    var reply = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    stream.Write(reply, 0, reply.Length);
                }
                // The add runs as a job, so the stage is read only after it ends.
                WaitForJob();
            }
            finally
            {
                // Runs even when an assertion fails, freeing the port and pointing ApiUtils back
                // at the fixture server for later tests.
                storeSide.Stop();
                ApiUtils.SetStandInRoot(_standIn.Server.Root);
            }

            // Under the API root, the store's host becomes the first path segment, followed by the
            // cart path and its query.
            Assert.StartsWith("GET /www.beatport.com/api/cart?", request);
            Assert.Equal(BuyStage.TracksAdded, ShoppingCartHelper.BuyStage);
        }

        [Fact]
        public void AShortlistNoStoreCanSellStopsTheCartWithAMessage()
        {
            var app = Start();
            app.LikePlaylistTrack(UnknownTrack(), true);
            var messages = new List<string>();
            // Every message is answered with Ok and its title recorded.
            app.ShowMessageEvent += (title, message, type, buttons) => { messages.Add(title); return MessageResult.Ok; };

            // True means the checks stop the purchase, and the message raised has that title.
            Assert.True(ShoppingCartHelper.DoTrackChecks());
            Assert.Contains("Tracks incompatible", messages);
        }

        [Fact]
        public void APurchasedWavIsConvertedTaggedWithCoverArtMovedAndLeavesTheShortlist()
        {
            var app = Start();
            var track = ShortlistPopular(app, 1)[0];
            var settings = app.GetApplicationSettings();
            // Tagged files go to a "tagged" folder in the job folder and leave the shortlist.
            settings.MoveFileLocationAfterTagging = Path.Combine(_folder.Folder, "tagged");
            settings.RemoveFileFromShortlistAfterTagging = true;
            // Saved so the tagging steps read the new settings.
            app.SaveApplicationSettings();
            var wav = WriteWav(Path.Combine(Directory.CreateDirectory(Path.Combine(_folder.Folder, "purchased")).FullName, "purchase.wav"));
            // As MainGUI joins it.
            TaggingGUI.TrackTaggedEvent += app.ProcessTaggedTrack;
            try
            {
                using (var gui = new TaggingGUI(track, app))
                {
                    // The Shown handler downloads cover art to a private path; the image is opened
                    // in a using block so the file is not held afterwards.
                    Invoke(gui, "TaggingGUIShown");
                    var cover = (string)typeof(TaggingGUI).GetField("_downloadedCoverArtPath", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gui);
                    using (var image = System.Drawing.Image.FromFile(cover)) Assert.True(image.Width > 0);
                    // The cover button fetches the address in the Cover Art box again into the preview.
                    gui.GetType().GetMethod("DownloadCoverArt", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(object), typeof(EventArgs) }, null).Invoke(gui, new object[] { gui, EventArgs.Empty });
                    Assert.NotNull(((PictureBox)gui.Controls.Find("CoverArtAvatar", true).Single()).Image);
                    gui.Controls.Find("FileToTag", true).Single().Text = wav;
                    // Forces the WAV-to-AIFF conversion before tagging.
                    typeof(TaggingGUI).GetField("_doConversion", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gui, true);
                    Invoke(gui, "TagButtonClick");
                }

                // The converted file keeps the WAV's base name with .aiff and ends up in the move
                // folder, not beside the WAV.
                var moved = Path.Combine(settings.MoveFileLocationAfterTagging, "purchase.aiff");
                Assert.False(File.Exists(Path.ChangeExtension(wav, ".aiff")));
                using (var tagged = TagLib.File.Create(moved))
                {
                    Assert.Equal(track.Title, tagged.Tag.Title);
                    Assert.Equal(new[] { track.Artist }, tagged.Tag.Performers);
                    // Only the first genre is written, there is one picture (the cover), and two
                    // channels because WriteWav writes stereo.
                    Assert.Equal(track.Genres.Take(1), tagged.Tag.Genres);
                    Assert.Single(tagged.Tag.Pictures);
                    Assert.Equal(2, tagged.Properties.AudioChannels);
                }
                Assert.Empty(app.GetShortlistArray());
            }
            finally
            {
                TaggingGUI.TrackTaggedEvent -= app.ProcessTaggedTrack;
            }
        }

        private static void Invoke(Form form, string handler)
        {
            // Finds the handler by name alone, which needs a single method of that name, and calls
            // it as an event with the form as sender.
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
        }

        [Fact]
        public void AFileThatIsNotAWavIsNeitherConvertedNorTagged()
        {
            var app = Start();
            // A text file given a .wav name.
            var notAudio = _core.WriteFile("notes-" + Guid.NewGuid().ToString("N") + ".wav", "not a sound");

            // Conversion returns null and tagging returns false for it.
            Assert.Null(app.ConvertWavToAiff(notAudio));
            Assert.False(ApplicationLogic.TagFile(notAudio, new TrackTAGS("T", "A", "", "L", "2024", "House", "", ""), ""));
        }

        [Fact]
        public void StatisticsShowTheListeningHistoryAndRecentFetchesOnly()
        {
            var app = Start();
            var history = app.GetTrackHistoryManager();
            var tracks = ApiUtils.GetPopularTracks(new List<string>(), 0, ApplicationLogic.ApplicationInstanceId).Tracks;
            // Entries three days and one day old, so the count is 2 and the oldest is three days
            // back.
            history.AddTrackToHistory(tracks[0], DateTime.Now.AddDays(-3));
            history.AddTrackToHistory(tracks[1], DateTime.Now.AddDays(-1));
            // The entries are changed in the dictionary the manager returns, and the dialog is
            // expected to show these changes.
            var fetches = app.GetDatasourceManager().GetLastFetchTimes();
            fetches["https://www.beatport.com/genre/house/5/tracks"] = DateTime.Now.AddDays(-2);
            fetches["https://www.traxsource.com/genre/4/house"] = DateTime.Now.AddDays(-400);

            using (var gui = new StatsGUI())
            {
                Assert.Equal("2", gui.Controls.Find("ListenedCountValue", true).Single().Text);
                // Only the first eight characters of the general date/time pattern are compared,
                // the start of the date, so the time of day does not matter.
                Assert.StartsWith(DateTime.Now.AddDays(-3).ToString("g").Substring(0, 8), gui.Controls.Find("OldestListenedValue", true).Single().Text);
                Assert.Equal("Never", gui.Controls.Find("LastAutoSyncValue", true).Single().Text);
                var rows = ((ListView)gui.Controls.Find("LastFetchListView", true).Single()).Items.Cast<ListViewItem>().ToList();
                // Only the two-day-old fetch gets a row; the 400-day-old entry is left out and, by
                // the end, is gone from the manager's fetch times too.
                Assert.Single(rows);
                Assert.StartsWith("beatport.com", rows[0].Text);
                // The third column gives the fetch's age.
                Assert.Equal("2 days", rows[0].SubItems[2].Text);
            }
            Assert.False(app.GetDatasourceManager().GetLastFetchTimes().ContainsKey("https://www.traxsource.com/genre/4/house"));
        }

        private static string WriteWav(string path)
        {
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                // 22050 frames at 44100 Hz make half a second of audio.
                const int frames = 22050;
                // The RIFF size counts the 36 header bytes after this field plus the data: 36 +
                // 22050 × 4 = 88236.
                writer.Write("RIFF".ToCharArray()); writer.Write(36 + frames * 4); writer.Write("WAVEfmt ".ToCharArray());
                // PCM format 1, 2 channels, 44100 Hz, byte rate 44100 × 4, block align 4 (two
                // 16-bit samples), 16 bits per sample.
                writer.Write(16); writer.Write((short)1); writer.Write((short)2); writer.Write(44100); writer.Write(44100 * 4); writer.Write((short)4); writer.Write((short)16);
                // The data chunk holds 22050 × 4 = 88200 bytes.
                writer.Write("data".ToCharArray()); writer.Write(frames * 4);
                // A sine of amplitude 8000 goes to both channels, giving real stereo samples for
                // conversion and tagging to read.
                for (var i = 0; i < frames; i++) { var s = (short)(8000 * Math.Sin(i / 20.0)); writer.Write(s); writer.Write(s); }
            }
            return path;
        }
    }
}
