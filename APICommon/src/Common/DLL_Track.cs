using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace APICommon.Common
{
    /// <summary>
    /// A track as held in the Playlist and Shortlist, stored in the database and sent between
    /// devices as XML. Genres, Prices and Sources are never null.
    /// </summary>
    [Serializable]
    public class DLL_Track
    {
        private List<string> _genres = new List<string>();
        private List<DLL_TrackPrice> _prices = new List<DLL_TrackPrice>();
        private List<DLL_TrackSource> _sources = new List<DLL_TrackSource>();

        public string Title { get; set; }
        public string Artist { get; set; }
        public string Remixer { get; set; }
        public string PublishingLabel { get; set; }
        public DateTime ReleaseDate { get; set; }
        public string PreviewURL { get; set; }
        /// <summary>
        /// Local file of the preview when it has been preloaded, otherwise empty.
        /// </summary>
        public string PreloadedPreviewURL { get; set; }
        public string CoverURL { get; set; }
        public bool Listened { get; set; }
        public int Bpm { get; set; }
        public string FromReleaseTitle { get; set; }

        public List<string> Genres
        {
            get { return _genres; }
            set { _genres = value ?? new List<string>(); }
        }

        public List<DLL_TrackPrice> Prices
        {
            get { return _prices; }
            set { _prices = value ?? new List<DLL_TrackPrice>(); }
        }

        public List<DLL_TrackSource> Sources
        {
            get { return _sources; }
            set { _sources = value ?? new List<DLL_TrackSource>(); }
        }

        public DLL_Track()
            : this("", "", "", "", new List<string>(), DateTime.MinValue, "", "", new List<DLL_TrackPrice>(), "", false, new List<DLL_TrackSource>())
        {
        }

        /// <summary>
        /// A track as extracted from a store: not listened, not preloaded, no prices or sources yet.
        /// </summary>
        public DLL_Track(string title, string artist, string remixer, string publishingLabel, string[] genres,
            DateTime releaseDate, string previewURL, string coverURL)
            : this(title, artist, remixer, publishingLabel, new List<string>(genres ?? new string[0]), releaseDate, previewURL, "",
                new List<DLL_TrackPrice>(), coverURL, false, new List<DLL_TrackSource>())
        {
        }

        public DLL_Track(string title, string artist, string remixer, string publishingLabel, List<string> genres,
            DateTime? releaseDate, string previewURL, string preloadedPreviewURL, List<DLL_TrackPrice> prices, string coverURL,
            bool listened, List<DLL_TrackSource> sources)
        {
            Title = title;
            Artist = artist;
            Remixer = remixer;
            PublishingLabel = publishingLabel;
            Genres = genres;
            ReleaseDate = releaseDate.GetValueOrDefault();
            PreviewURL = previewURL;
            PreloadedPreviewURL = preloadedPreviewURL;
            Prices = prices;
            CoverURL = coverURL;
            Listened = listened;
            Sources = sources;
            FromReleaseTitle = "";
        }

        /// <summary>
        /// A price for the same source and format replaces the one held, otherwise it is added.
        /// </summary>
        public void AddPrice(DLL_TrackPrice price)
        {
            int index = _prices.FindIndex(p => string.Equals(p.Source, price.Source) && string.Equals(p.Format, price.Format));
            if (index > -1)
            {
                _prices[index] = price;
            }
            else
            {
                _prices.Add(price);
            }
        }

        public void AddPrice(string source, PriceData priceData)
        {
            AddPrice(new DLL_TrackPrice(source, priceData.CurrencyCode, priceData.Price, priceData.Format, priceData.CatNumber));
        }

        public void AddPrice(string source, string currency, double price)
        {
            AddPrice(new DLL_TrackPrice(source, currency, price));
        }

        /// <summary>
        /// One URL per source: a known source gets its URL replaced.
        /// </summary>
        public void AddSource(string source, string url)
        {
            DLL_TrackSource trackSource = GetSourceForSourceName(source);
            if (trackSource != null)
            {
                trackSource.URL = url;
            }
            else
            {
                _sources.Add(new DLL_TrackSource(source, url));
            }
        }

        /// <summary>
        /// Returns null when the track has no source of that name.
        /// </summary>
        public DLL_TrackSource GetSourceForSourceName(string sourceName)
        {
            return _sources.Find(s => string.Equals(s.Source, sourceName));
        }

        /// <summary>
        /// The preloaded file when there is one, otherwise the store's preview URL.
        /// </summary>
        public string GetPreviewURL()
        {
            return IsPreloaded() ? PreloadedPreviewURL : PreviewURL;
        }

        public bool IsPreloaded()
        {
            return !string.IsNullOrEmpty(PreloadedPreviewURL);
        }

        public void UnPreload()
        {
            PreloadedPreviewURL = "";
        }

        /// <summary>
        /// Deletes the preloaded preview file and forgets it; a failed delete throws and keeps the
        /// path.
        /// </summary>
        public void CleanupPreloadedPreviewFile()
        {
            if (IsPreloaded() && File.Exists(PreloadedPreviewURL))
            {
                File.Delete(PreloadedPreviewURL);
            }
            UnPreload();
        }

        /// <summary>
        /// A track needs a title and an artist.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrEmpty(Title) && !string.IsNullOrEmpty(Artist);
        }

        /// <summary>
        /// Takes every field from the given track except the preloaded preview, which is a file on
        /// this machine.
        /// </summary>
        public void OverwriteData(DLL_Track track)
        {
            Title = track.Title;
            Artist = track.Artist;
            Remixer = track.Remixer;
            PublishingLabel = track.PublishingLabel;
            Genres = new List<string>(track.Genres);
            ReleaseDate = track.ReleaseDate;
            PreviewURL = track.PreviewURL;
            CoverURL = track.CoverURL;
            Listened = track.Listened;
            Prices = new List<DLL_TrackPrice>(track.Prices);
            Sources = new List<DLL_TrackSource>(track.Sources);
            Bpm = track.Bpm;
            FromReleaseTitle = track.FromReleaseTitle;
        }

        /// <summary>
        /// Text for the log; withDetails adds genres, URLs, prices and sources.
        /// </summary>
        public string DumpTrackData(bool withDetails = false)
        {
            string dump = string.Format(CultureInfo.InvariantCulture, "Title[{0}] Artist[{1}] Remixer[{2}] Label[{3}] ReleaseDate[{4:yyyy-MM-dd}] Listened[{5}]",
                Title, Artist, Remixer, PublishingLabel, ReleaseDate, Listened);
            if (withDetails)
            {
                dump += string.Format(CultureInfo.InvariantCulture, " Genres[{0}] Bpm[{1}] FromRelease[{2}] PreviewURL[{3}] PreloadedPreviewURL[{4}] CoverURL[{5}] Prices[{6}] Sources[{7}]",
                    CommonHelper.GenresListToString(Genres), Bpm, FromReleaseTitle, PreviewURL, PreloadedPreviewURL, CoverURL,
                    CommonHelper.PricesListToString(Prices), CommonHelper.SourcesListToString(Sources));
            }
            return dump;
        }
    }
}
