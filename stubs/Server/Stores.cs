// Stand-in for the store sites the TrackDatasource classes read: from the catalogue, each default datasource's
// latest, chart, search and price-recheck pages in the shape its config and code read, the pages they follow
// per track, and the preview MP3s and cover images their tracks link to.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using APICommon.Common;
using Newtonsoft.Json;

namespace StubServer
{
    /// <summary>
    /// Answers requests for a set of music store hosts and their media hosts from one shared
    /// Catalogue, with Register mapping each host name to a handler method. Each handler matches
    /// the path and query, picks the store's catalogue tracks or search hits, pages them, and
    /// replies with HTML, JSON or XML in that store's shape, returning false when nothing matches.
    /// Store track ids are the catalogue id plus 100000, and release ids are the id of the
    /// release's first catalogue track plus 5000, so links built on one page resolve back through
    /// ById and ReleaseById. Requests to the media hosts, and unmatched requests on several store
    /// hosts, fall through to Media, which answers any path ending in .mp3, .jpg or .jpeg. Soundeo
    /// logins are checked against a dictionary filled from the catalogue's accounts and from
    /// AddSoundeoAccount, with every access taken under a lock on that dictionary.
    /// </summary>
    public class Stores
    {
        private readonly Server _server;
        private readonly Dictionary<string, string> _soundeoAccounts = new Dictionary<string, string>();

        public Stores(Server server)
        {
            _server = server;
            foreach (var account in server.Catalogue.Accounts.Where(a => a[0] == "Soundeo"))
            {
                _soundeoAccounts[account[1]] = account[2];
            }
        }

        private Catalogue Catalogue
        {
            get { return _server.Catalogue; }
        }

        public void Register(Dictionary<string, Func<Request, bool>> hosts)
        {
            hosts["bandcamp.com"] = Bandcamp;
            hosts["www.beatport.com"] = Beatport;
            hosts["bleep.com"] = Bleep;
            hosts["boomkat.com"] = Boomkat;
            hosts["itunes.apple.com"] = ITunes;
            hosts["www.junodownload.com"] = Juno;
            hosts["api.soundcloud.com"] = Soundcloud;
            hosts["soundeo.com"] = Soundeo;
            hosts["www.traxsource.com"] = Traxsource;
            hosts["w-static.traxsource.com"] = Traxsource;
            hosts["www.whatpeopleplay.com"] = WhatPeoplePlay;
            hosts["webservices.amazon.com"] = Amazon;
            foreach (var mediaHost in new[] { "bcbits.com", "geo-samples.beatport.com", "geo-media.beatport.com", "cloudfront.net", "assets.boomkat.com",
                         "audio-ssl.itunes.apple.com", "mzstatic.com", "imagescdn.junodownload.com", "sndcdn.com", "images-na.ssl-images-amazon.com",
                         "geo-static.traxsource.com", "scdn.co" })
            {
                hosts[mediaHost] = Media;
            }
        }

        /// <summary>Adds a Soundeo account whose credentials the login page accepts.</summary>
        public void AddSoundeoAccount(string login, string password)
        {
            lock (_soundeoAccounts)
            {
                _soundeoAccounts[login] = password;
            }
        }

        #region Shared

        private static string E(string text)
        {
            return WebUtility.HtmlEncode(text ?? "");
        }

        private static string Money(string symbol, decimal price)
        {
            return symbol + price.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private static string Number(decimal price)
        {
            return price.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private static int StoreId(CatalogueTrack t)
        {
            return 100000 + t.Id;
        }

        private int ReleaseId(CatalogueTrack t)
        {
            return 5000 + Catalogue.Tracks.First(r => r.Release == t.Release).Id;
        }

        private List<CatalogueTrack> ReleaseTracks(string release)
        {
            return Catalogue.Tracks.Where(t => t.Release == release).ToList();
        }

        /// <summary>The store's releases holding the given tracks, in the tracks' order, with all their tracks.</summary>
        private List<List<CatalogueTrack>> Releases(IEnumerable<CatalogueTrack> tracks)
        {
            return tracks.Select(t => t.Release).Distinct().Select(ReleaseTracks).ToList();
        }

        private static List<T> Page<T>(List<T> items, int page, int perPage)
        {
            return items.Skip(Math.Max(0, page - 1) * perPage).Take(perPage).ToList();
        }

        private static int PageNumber(Request request, string parameter)
        {
            int page;
            return int.TryParse(request.Query[parameter], out page) && page > 0 ? page : 1;
        }

        private static string Document(string head, string body)
        {
            return "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\">" + head + "</head><body>\n" + body + "\n</body></html>";
        }

        private static bool ReplyHtml(Request request, string html)
        {
            request.Reply(200, "text/html; charset=utf-8", html);
            return true;
        }

        private static bool ReplyJson(Request request, object value)
        {
            request.Reply(200, "application/json; charset=utf-8", JsonConvert.SerializeObject(value));
            return true;
        }

        /// <summary>The track with the given store id, or null.</summary>
        private CatalogueTrack ById(string storeId)
        {
            int id;
            return int.TryParse(storeId, out id) ? Catalogue.Track(id - 100000) : null;
        }

        private CatalogueTrack ReleaseById(string releaseId)
        {
            int id;
            return int.TryParse(releaseId, out id) ? Catalogue.Track(id - 5000) : null;
        }

        /// <summary>A catalogue track as a DLL_Track sold by the store, as the product's server hands it out.</summary>
        public static DLL_Track ToTrack(CatalogueTrack t, string store, string url, string previewUrl, string coverUrl)
        {
            var track = new DLL_Track(t.FullTitle, t.Artist, t.Remixer, t.Label, new[] { t.Genre }, t.Released, previewUrl, coverUrl)
            {
                FromReleaseTitle = t.Release,
                Bpm = t.Bpm
            };
            track.AddSource(store, url);
            return track;
        }

        public string TrackUrl(string store, CatalogueTrack t)
        {
            return "https://www.beatport.com/track/" + t.Slug + "/" + StoreId(t);
        }

        public string PreviewUrl(string store, CatalogueTrack t)
        {
            return "https://geo-samples.beatport.com/track/" + StoreId(t) + ".LOFI.mp3";
        }

        public string CoverUrl(string store, CatalogueTrack t)
        {
            return "https://geo-media.beatport.com/image_size/500x500/" + ReleaseId(t) + ".jpg";
        }

        /// <summary>Preview MP3s and cover images of any store: the file name's number picks the colour and length.</summary>
        private bool Media(Request request)
        {
            // Any path ending in .mp3, .jpg or .jpeg gets a 200 with generated content, whether or
            // not such a file exists, whereas the real media hosts answer an unknown file with an
            // error status.
            var path = request.Path.ToLowerInvariant();
            if (path.EndsWith(".mp3"))
            {
                request.Reply(200, "audio/mpeg", _server.Services.PreviewMp3(path));
                return true;
            }

            if (path.EndsWith(".jpg") || path.EndsWith(".jpeg"))
            {
                request.Reply(200, "image/jpeg", _server.Services.CoverJpeg(path));
                return true;
            }

            return false;
        }

        #endregion

        #region Bandcamp (album based: dig_deeper JSON, album and track pages)

        private static string BandcampArtistRoot(CatalogueTrack t)
        {
            return "https://" + Catalogue.Slug(t.Artist).Replace("-", "") + ".bandcamp.com";
        }

        private static string BandcampAlbumUrl(CatalogueTrack t)
        {
            return BandcampArtistRoot(t) + "/album/" + Catalogue.Slug(t.Release);
        }

        private bool Bandcamp(Request request)
        {
            if (Media(request))
            {
                return true;
            }

            if (request.Host != "bandcamp.com")
            {
                return BandcampArtistPage(request, request.Host.Replace(".bandcamp.com", ""));
            }

            if (request.Path == "/api/hub/1/dig_deeper" && request.Method == "POST")
            {
                var body = JsonConvert.DeserializeObject<Dictionary<string, object>>(request.BodyText());
                var page = Convert.ToInt32(body["page"]);
                var releases = Page(Releases(Catalogue.StoreTracks("Bandcamp", ((string)body["tag"]).Split(','))), page, 20);
                return ReplyJson(request, new
                {
                    ok = true,
                    items = releases.Select(r => new { tralbum_url = BandcampAlbumUrl(r[0]), title = r[0].Release, artist = r[0].Artist, genre = r[0].Genre }),
                    more_available = releases.Count == 20
                });
            }

            if (request.Path == "/search")
            {
                var results = Releases(Catalogue.Search("Bandcamp", request.Query["q"]));
                return ReplyHtml(request, Document("<title>Search</title>", "<ul class=\"result-items\">" + string.Concat(results.Select(r =>
                    "<li class=\"searchresult album\"><div class=\"heading\">" + E(r[0].Release) + "</div><div class=\"itemurl\"><a href=\"" + E(BandcampAlbumUrl(r[0])) + "\">"
                    + E(BandcampAlbumUrl(r[0])) + "</a></div></li>\n")) + "</ul>"));
            }

            return false;
        }

        private bool BandcampArtistPage(Request request, string artistSubdomain)
        {
            var parts = request.Path.Split('/');
            if (parts.Length < 3)
            {
                return false;
            }

            var byArtist = Catalogue.StoreTracks("Bandcamp", null).Where(t => Catalogue.Slug(t.Artist).Replace("-", "") == artistSubdomain).ToList();
            var release = byArtist.FirstOrDefault(t => parts[1] == "album" ? Catalogue.Slug(t.Release) == parts[2] : t.Slug == parts[2]);
            if (release == null)
            {
                return false;
            }

            var tracks = parts[1] == "album" ? ReleaseTracks(release.Release) : new List<CatalogueTrack> { release };
            var cover = "https://f4.bcbits.com/img/a" + ReleaseId(release) + "_10.jpg";
            var trackInfo = JsonConvert.SerializeObject(tracks.Select(t => new Dictionary<string, object>
            {
                { "track_id", StoreId(t) }, { "title", t.FullTitle },
                { "file", new Dictionary<string, string> { { "mp3-128", "https://t4.bcbits.com/stream/" + StoreId(t) + "/mp3-128/" + StoreId(t) + ".mp3" } } }
            })).Replace("/", "\\/");
            var rows = string.Concat(tracks.Select(t =>
                "<tr class=\"track_row_view\" itemprop=\"tracks\"><td class=\"title-col\"><div class=\"title\"><a href=\"/track/" + t.Slug + "\"><span itemprop=\"name\">"
                + E(t.FullTitle) + "</span></a></div></td></tr>\n"));
            return ReplyHtml(request, Document(
                "<title>" + E(release.Release) + "</title><meta itemprop=\"datePublished\" content=\"" + release.Released.ToString("yyyyMMdd") + "\">",
                "<h2 class=\"trackTitle\" itemprop=\"name\">" + E(parts[1] == "album" ? release.Release : release.FullTitle) + "</h2>\n"
                + "<h3>by <span itemprop=\"byArtist\"><a href=\"/\">" + E(release.Artist) + "</a></span></h3>\n"
                + "<a class=\"popupImage\" href=\"" + cover + "\"><img src=\"" + cover + "\"></a>\n"
                + "<ul><li class=\"buyItem\"><h4><span class=\"base-text-color\">" + Money("$", tracks.Sum(t => t.Price)) + "</span> <span class=\"buyItemExtra\">USD</span></h4></li></ul>\n"
                + "<table id=\"track_table\">\n" + rows + "</table>\n"
                + "<div class=\"tralbum-tags\"><a class=\"tag\" href=\"https://bandcamp.com/tag/" + Catalogue.Slug(release.Genre) + "\">" + E(Catalogue.StoreGenre("Bandcamp", release)) + "</a></div>\n"
                + "<div id=\"pagedata\" style=\"display:none\">" + ("{ current: {}, trackinfo: " + trackInfo + ", url: \"" + BandcampAlbumUrl(release) + "\" }").Replace("&", "&amp;").Replace("<", "&lt;") + "</div>"));
        }

        #endregion

        #region Beatport, Beatport stems (window.Playables JSON in the page)

        private bool Beatport(Request request)
        {
            var parts = request.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            List<CatalogueTrack> tracks;
            var rootName = "tracks";
            if (parts.Length == 4 && parts[0] == "genre")
            {
                var genre = parts[1] + "/" + parts[2];
                switch (parts[3])
                {
                    case "tracks":
                        tracks = Catalogue.StoreTracks("Beatport", new[] { genre });
                        break;
                    case "stems":
                        tracks = Catalogue.StoreTracks("BeatportStems", new[] { genre });
                        rootName = "stems";
                        break;
                    case "top-100":
                        tracks = Catalogue.StoreTracks("Beatport", new[] { genre }).OrderBy(t => t.Id).ToList();
                        break;
                    default:
                        return false;
                }
            }
            else if (request.Path == "/search/tracks")
            {
                tracks = Catalogue.Search("Beatport", request.Query["q"]);
            }
            else if (parts.Length == 3 && parts[0] == "track" && ById(parts[2]) != null)
            {
                var t = ById(parts[2]);
                return ReplyHtml(request, Document("<title>" + E(t.Artist + " - " + t.FullTitle) + "</title>", "<h1>" + E(t.FullTitle) + "</h1><p>" + E(t.Artist) + "</p>"));
            }
            else
            {
                return false;
            }

            var page = Page(tracks, PageNumber(request, "page"), 150);
            var playables = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                {
                    rootName, page.Select(t => new
                    {
                        id = StoreId(t),
                        name = t.Title,
                        mix = t.Mix,
                        slug = t.Slug,
                        artists = new[] { new { name = t.Artist } },
                        remixers = string.IsNullOrEmpty(t.Remixer) ? new object[0] : new object[] { new { name = t.Remixer } },
                        label = new { name = t.Label },
                        genres = new[] { new { name = Catalogue.StoreGenre("Beatport", t) } },
                        sub_genres = new object[0],
                        date = new { published = t.Released.ToString("yyyy-MM-dd") },
                        preview = new { mp3 = new { url = PreviewUrl("Beatport", t) } },
                        price = new { display = Money("$", t.Price) },
                        images = new { large = new { url = CoverUrl("Beatport", t) } },
                        bpm = t.Bpm,
                        release = new { name = t.Release }
                    })
                }
            });
            return ReplyHtml(request, Document("<title>Beatport</title>", "<div id=\"app\"></div>\n<script>window.Playables = " + playables + ";</script>"));
        }

        #endregion

        #region Bleep (album based: release list, release pages, player resolve)

        private bool Bleep(Request request)
        {
            var parts = request.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 4 && parts[0] == "stream" && parts[2] == "page")
            {
                return BleepReleaseList(request, Catalogue.StoreTracks("Bleep", new[] { parts[1] }), int.Parse(parts[3]), false);
            }

            if (request.Path == "/search/query")
            {
                return BleepReleaseList(request, Catalogue.Search("Bleep", request.Query["q"]), 1, true);
            }

            if (parts.Length == 2 && parts[0] == "release" && ReleaseById(parts[1].Split('-')[0]) != null)
            {
                var first = ReleaseById(parts[1].Split('-')[0]);
                var tracks = ReleaseTracks(first.Release);
                var rows = string.Concat(tracks.Select(t =>
                    "<li data-type=\"Track\" data-id=\"" + StoreId(t) + "\"><span class=\"track-name\"><span itemprop=\"name\">" + E(t.FullTitle) + "</span></span> "
                    + "<a itemprop=\"byArtist\" href=\"/artist/" + Catalogue.Slug(t.Artist) + "\">" + E(t.Artist) + "</a> "
                    + "<a data-type=\"ReleaseProduct\" data-id=\"" + ReleaseId(t) + "\" href=\"#\">play</a>"
                    + "<ul class=\"product-formats\"><li><a href=\"#\">" + Money("£", t.Price) + "</a></li></ul></li>\n"));
                return ReplyHtml(request, Document("<title>" + E(first.Release) + "</title>",
                    "<dl><dt>Title</dt><dd class=\"release-title\" itemprop=\"name\">" + E(first.Release) + "</dd><dt>Label</dt><dd class=\"label\"><a href=\"/label\">" + E(first.Label)
                    + "</a></dd><dt>Released</dt><dd class=\"product-release-date\">" + first.Released.ToString("MMMM yyyy", CultureInfo.InvariantCulture) + "</dd></dl>\n"
                    + "<img itemprop=\"image\" src=\"https://d3.cloudfront.net/covers/" + ReleaseId(first) + ".jpg\">\n"
                    + "<ul class=\"tag-list\"><li><a href=\"/genre\">" + E(Catalogue.StoreGenre("Bleep", first)) + "</a></li></ul>\n<ol class=\"tracks\">\n" + rows + "</ol>"));
            }

            if (parts.Length == 3 && parts[0] == "player" && parts[1] == "resolve")
            {
                var ids = parts[2].Split('-');
                var release = ReleaseById(ids[0]);
                int number;
                if (release == null || ids.Length != 3 || !int.TryParse(ids[2], out number) || number < 1 || number > ReleaseTracks(release.Release).Count)
                {
                    return false;
                }

                request.Reply(200, "text/plain", "https://d3.cloudfront.net/previews/" + StoreId(ReleaseTracks(release.Release)[number - 1]) + ".mp3");
                return true;
            }

            return Media(request);
        }

        private bool BleepReleaseList(Request request, List<CatalogueTrack> tracks, int page, bool search)
        {
            var releases = Page(Releases(tracks), page, 20);
            return ReplyHtml(request, Document("<title>Bleep</title>", (search ? "<div class=\"search-header clearfix\">Results</div>\n" : "") + "<ul class=\"products\">\n"
                + string.Concat(releases.Select(r => "<li data-type=\"ReleaseProduct\" data-id=\"" + ReleaseId(r[0]) + "\"><dl><dd class=\"artist\">" + E(r[0].Artist)
                                                       + "</dd><dd class=\"release-title\"><a href=\"/release/" + ReleaseId(r[0]) + "-" + Catalogue.Slug(r[0].Artist + " " + r[0].Release) + "\">"
                                                       + E(r[0].Release) + "</a></dd></dl></li>\n")) + "</ul>"));
        }

        #endregion

        #region Boomkat (album based: listing grouped by date, tracklists, product pages)

        private bool Boomkat(Request request)
        {
            var parts = request.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (request.Path == "/new-releases")
            {
                return BoomkatListing(request, Catalogue.StoreTracks("Boomkat", null), false);
            }

            if (request.Path == "/products" && request.Query["q[keywords]"] != null)
            {
                return BoomkatListing(request, Catalogue.Search("Boomkat", request.Query["q[keywords]"]), true);
            }

            if (parts.Length == 2 && parts[0] == "tracklist" && ReleaseById(parts[1]) != null)
            {
                var release = ReleaseById(parts[1]);
                return ReplyHtml(request, "<div class=\"tracklist\">\n" + string.Concat(ReleaseTracks(release.Release).Select(t =>
                    "<div class=\"tracklist-item track row\"><a href=\"#\" data-name=\"" + E(t.FullTitle) + "\" data-artist=\"" + E(t.Artist) + "\" data-product-url=\"/products/"
                    + ReleaseId(t) + "-" + Catalogue.Slug(t.Release) + "\" data-audio-player-track=\"" + StoreId(t) + "\" data-audio-url=\"https://assets.boomkat.com/previews/"
                    + StoreId(t) + ".mp3\" data-format_mp3_price=\"" + Number(t.Price) + "\">" + E(t.FullTitle) + "</a></div>\n")) + "</div>");
            }

            if (parts.Length == 2 && parts[0] == "products" && ReleaseById(parts[1].Split('-')[0]) != null)
            {
                var release = ReleaseById(parts[1].Split('-')[0]);
                return ReplyHtml(request, Document("<title>" + E(release.Release) + "</title>", "<h1>" + E(release.Release) + "</h1><p><a href=\"#\" data-release-date=\""
                                                                                               + release.Released.ToString("yyyy-MM-dd") + "\">Released</a></p>"));
            }

            return Media(request);
        }

        private bool BoomkatListing(Request request, List<CatalogueTrack> tracks, bool search)
        {
            var releases = Page(Releases(tracks), PageNumber(request, "page"), 100);
            var days = string.Concat(releases.GroupBy(r => r[0].Released).Select(day =>
                "<div class=\"day\"><div class=\"date-header\">" + day.Key.ToString("dd MMMM yyyy", CultureInfo.InvariantCulture) + "</div><div class=\"products\">\n"
                + string.Concat(day.Select(r => "<div class=\"listing2__product\"><div class=\"img\"><a href=\"/products/" + ReleaseId(r[0]) + "\"><img src=\"https://assets.boomkat.com/covers/"
                                                 + ReleaseId(r[0]) + ".jpg\"></a></div><span class=\"album-title\">" + E(r[0].Release) + "</span> <span class=\"catnum\">" + E(r[0].CatNo)
                                                 + "</span><span><a href=\"/labels/" + Catalogue.Slug(r[0].Label) + "\">" + E(r[0].Label) + "</a></span> <span class=\"genre\"><a href=\"/genres\">"
                                                 + E(Catalogue.StoreGenre("Boomkat", r[0])) + "</a></span><div class=\"actions\"><a href=\"#\" data-tracklist-id=\"" + ReleaseId(r[0])
                                                 + "\">Tracklist</a></div><a class=\"full-product-details\" href=\"/products/" + ReleaseId(r[0]) + "-" + Catalogue.Slug(r[0].Release)
                                                 + "\">Details</a></div>\n")) + "</div></div>\n"));
            return ReplyHtml(request, Document("<title>Boomkat</title>", (search ? "<div class=\"search-header clearfix\">Search results</div>\n" : "") + days));
        }

        #endregion

        #region iTunes (search API)

        private bool ITunes(Request request)
        {
            if (request.Path != "/search")
            {
                return false;
            }

            var term = request.Query["term"] ?? "";
            var attribute = request.Query["attribute"];
            // The limit, media, entity and country parameters are ignored and every match is
            // returned, unlike the public iTunes Search API, which caps the results at limit (50
            // by default, 200 at most).
            var tracks = Catalogue.StoreTracks("iTunes", null).Where(t =>
                attribute == "artistTerm" ? Catalogue.Search("iTunes", term).Contains(t) && t.Artist.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0
                : attribute == "songTerm" ? Catalogue.Search("iTunes", term).Contains(t) && (t.FullTitle + " " + t.Title).IndexOf(term.Trim(), StringComparison.OrdinalIgnoreCase) >= 0
                : Catalogue.Search("iTunes", term).Contains(t)).ToList();
            return ReplyJson(request, new
            {
                resultCount = tracks.Count,
                results = tracks.Select(t => new
                {
                    wrapperType = "track",
                    trackId = StoreId(t),
                    artistName = t.Artist,
                    trackCensoredName = t.FullTitle,
                    collectionName = t.Release,
                    primaryGenreName = Catalogue.StoreGenre("iTunes", t),
                    trackViewUrl = "https://itunes.apple.com/us/album/" + t.Slug + "/" + ReleaseId(t) + "?i=" + StoreId(t),
                    previewUrl = "https://audio-ssl.itunes.apple.com/itunes-assets/previews/" + StoreId(t) + ".m4a.mp3",
                    artworkUrl100 = "https://is1-ssl.mzstatic.com/image/thumb/" + ReleaseId(t) + "/100x100bb.jpg",
                    releaseDate = t.Released.ToString("yyyy-MM-dd") + "T07:00:00Z",
                    trackPrice = t.Price,
                    collectionPrice = ReleaseTracks(t.Release).Sum(r => r.Price),
                    currency = "USD"
                })
            });
        }

        #endregion

        #region Juno Download (track listings, product pages)

        private bool Juno(Request request)
        {
            var parts = request.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 3 && parts[1] == "eight-weeks" && parts[2] == "tracks")
            {
                return JunoListing(request, Catalogue.StoreTracks("JunoDownload", new[] { parts[0] }));
            }

            if (parts.Length == 3 && parts[1] == "stems" && parts[2] == "tracks")
            {
                return JunoListing(request, Catalogue.StoreTracks("JunoDownloadStems", new[] { parts[0] }));
            }

            if (parts.Length == 5 && parts[1] == "charts" && parts[4] == "tracks")
            {
                return JunoListing(request, Catalogue.StoreTracks("JunoDownload", new[] { parts[0] }).OrderBy(t => t.Id).ToList());
            }

            if (request.Path == "/search/")
            {
                return JunoListing(request, Catalogue.Search("JunoDownload", request.Query["q[all][0]"]));
            }

            if (parts.Length == 3 && parts[0] == "products" && ReleaseById(parts[2].Split('-')[0]) != null)
            {
                var release = ReleaseById(parts[2].Split('-')[0]);
                return ReplyHtml(request, Document("<title>" + E(release.Release) + "</title>",
                    "<div class=\"product-header\"><h2 itemprop=\"byArtist\">" + E(release.Artist) + "</h2><h1 itemprop=\"name\">" + E(release.Release) + "</h1>"
                    + "<div>Released: <span itemprop=\"datePublished\">" + release.Released.ToString("d MMMM, yyyy", CultureInfo.InvariantCulture) + "</span></div></div>"));
            }

            return Media(request);
        }

        private bool JunoListing(Request request, List<CatalogueTrack> tracks)
        {
            const int perPage = 500;
            var number = PageNumber(request, "page");
            var page = Page(tracks, number, perPage);
            var next = tracks.Count > number * perPage
                ? "<a href=\"" + E(request.Path + "?page=" + (number + 1) + "&order=date_down") + "\"><span class=\"glyphicon glyphicon-arrow-right\"></span></a>"
                : "";
            return ReplyHtml(request, Document("<title>Juno Download</title>", string.Concat(page.Select(t =>
                "<div class=\"row jd-listing-item-track\" data-ua_location=\"track\" id=\"item-" + StoreId(t) + "-1\">"
                + "<div class=\"col-1\"><img class=\"img-fluid\" data-src=\"https://imagescdn.junodownload.com/150/CS" + ReleaseId(t) + "-01A.jpg\" src=\"/images/blank.gif\"></div>"
                + "<div class=\"col-2\"><button class=\"btn ultraplayer_play\" data-href=\"https://imagescdn.junodownload.com/MP3/SF" + StoreId(t) + "-01-01-01.mp3\">play</button></div>"
                + "<div class=\"col-3\"><div class=\"juno-artist\"><a href=\"/artists/" + Catalogue.Slug(t.Artist) + "/\">" + E(t.Artist) + "</a></div>"
                + "<a class=\"juno-title\" href=\"/products/" + Catalogue.Slug(t.Release) + "/" + ReleaseId(t) + "-02/\">" + E(t.FullTitle) + "</a>"
                + "<div>From release: <a href=\"/products/" + Catalogue.Slug(t.Release) + "/" + ReleaseId(t) + "-02/\">" + E(t.Release) + "</a></div>"
                + "<a class=\"juno-label\" href=\"/labels/" + Catalogue.Slug(t.Label) + "/\">" + E(t.Label) + "</a></div>"
                + "<div class=\"col-4\"><span class=\"bpm-value\">" + t.Bpm + " BPM</span></div>"
                + "<div class=\"col-5\"><button class=\"btn\" data-ua_action=\"add to cart\">Add</button><div class=\"text-cta\">" + Money("£", t.Price) + "</div></div></div>\n"))
                + "<div class=\"pagination\">" + next + "</div>"));
        }

        #endregion

        #region SoundCloud (API)

        private bool Soundcloud(Request request)
        {
            var parts = request.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (request.Path == "/tracks")
            {
                var tracks = request.Query["q"] != null
                    ? Catalogue.Search("Soundcloud", request.Query["q"])
                    : Catalogue.StoreTracks("Soundcloud", (request.Query["genres"] ?? "").Split(','));
                int limit, offset;
                limit = int.TryParse(request.Query["limit"], out limit) ? limit : 50;
                offset = int.TryParse(request.Query["offset"], out offset) ? offset : 0;
                var page = tracks.Skip(offset).Take(limit).ToList();
                var response = new Dictionary<string, object>
                {
                    {
                        "collection", page.Select(t => new
                        {
                            id = StoreId(t),
                            title = t.FullTitle,
                            user = new { username = t.Artist, permalink = Catalogue.Slug(t.Artist) },
                            permalink_url = "https://soundcloud.com/" + Catalogue.Slug(t.Artist) + "/" + t.Slug,
                            genre = Catalogue.StoreGenre("Soundcloud", t),
                            created_at = t.Released.ToString("yyyy/MM/dd") + " 12:00:00 +0000",
                            artwork_url = "https://i1.sndcdn.com/artworks-" + ReleaseId(t) + "-large.jpg",
                            bpm = t.Bpm,
                            downloadable = true
                        })
                    }
                };
                if (tracks.Count > offset + limit)
                {
                    var query = System.Web.HttpUtility.ParseQueryString(request.Raw.Url.Query);
                    query["offset"] = (offset + limit).ToString();
                    response["next_href"] = "https://api.soundcloud.com/tracks?" + query;
                }
                else
                {
                    response["next_href"] = null;
                }

                return ReplyJson(request, response);
            }

            if (parts.Length == 4 && parts[0] == "i1" && parts[1] == "tracks" && parts[3] == "streams" && ById(parts[2]) != null)
            {
                return ReplyJson(request, new { preview_mp3_128_url = "https://cf-preview-media.sndcdn.com/preview/0/30/" + parts[2] + ".128.mp3" });
            }

            return false;
        }

        #endregion

        #region Soundeo (track list, track pages, login)

        private bool Soundeo(Request request)
        {
            var parts = request.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (request.Path == "/list/tracks")
            {
                return SoundeoListing(request, Catalogue.StoreTracks("Soundeo", (request.Query["genreFilter"] ?? "").Split(',')));
            }

            if (request.Path == "/search")
            {
                return SoundeoListing(request, Catalogue.Search("Soundeo", request.Query["q"]));
            }

            if (parts.Length == 2 && parts[0] == "track" && ById(parts[1].Substring(parts[1].LastIndexOf('-') + 1)) != null)
            {
                var t = ById(parts[1].Substring(parts[1].LastIndexOf('-') + 1));
                return ReplyHtml(request, Document("<title>" + E(t.Artist + " - " + t.FullTitle) + "</title>",
                    "<div class=\"info\"><h1>" + E(t.Artist + " - " + t.FullTitle) + "</h1><table><tbody><tr><td>Label</td><td>" + E(t.Label) + "</td><td>Genre</td><td>"
                    + E(t.Genre) + "</td></tr><tr><td>Released</td><td>" + t.Released.ToString("yyyy-MM-dd") + "</td><td>Key</td><td>-</td></tr><tr><td>Length</td><td>6:00</td><td>BPM</td><td><a href=\"/list/tracks?bpmFilter="
                    + t.Bpm + "\">" + t.Bpm + "</a></td></tr></tbody></table></div>"));
            }

            if (request.Path == "/account/logoreg" && request.Method == "POST")
            {
                var form = System.Web.HttpUtility.ParseQueryString(request.BodyText());
                string password;
                bool valid;
                lock (_soundeoAccounts)
                {
                    valid = form["data[User][login]"] != null && _soundeoAccounts.TryGetValue(form["data[User][login]"], out password) && password == form["data[User][password]"];
                }

                _server.Log.WriteLine("Soundeo: login of [{0}] {1}", form["data[User][login]"], valid ? "accepted" : "refused");
                request.Reply(200, "application/json", Encoding.UTF8.GetBytes(valid ? "{\"success\":true,\"message\":\"Welcome!\"}" : "{\"success\":false,\"message\":\"Wrong login or password\"}"),
                    valid ? new Dictionary<string, string> { { "Set-Cookie", "PHPSESSID=" + Guid.NewGuid().ToString("N") + "; path=/" } } : null);
                return true;
            }

            return Media(request);
        }

        private bool SoundeoListing(Request request, List<CatalogueTrack> tracks)
        {
            const int perPage = 50;
            var number = PageNumber(request, "page");
            var pages = (tracks.Count + perPage - 1) / perPage;
            var pagination = pages < 2 ? "" : "<div class=\"pagination\"><ul>" + string.Concat(Enumerable.Range(1, pages).Select(p =>
                "<li" + (p == number ? " class=\"active\"" : "") + "><a href=\"" + E(request.Path + "?" + PageQuery(request, p)) + "\">" + p + "</a></li>")) + "</ul></div>";
            return ReplyHtml(request, Document("<title>Soundeo</title>", string.Concat(Page(tracks, number, perPage).Select(t =>
                "<div class=\"trackitem\"><a href=\"/track/" + t.Slug + "-" + StoreId(t) + "\">#</a><a href=\"/release/" + ReleaseId(t) + "\"><img src=\"https://soundeo.com/images/covers/"
                + ReleaseId(t) + "-30.jpg\"></a><div class=\"info\"><strong><a href=\"/track/" + t.Slug + "-" + StoreId(t) + "\">" + E(t.Artist + " - " + t.FullTitle) + "</a></strong>"
                + "<span><a href=\"/release/" + ReleaseId(t) + "\">" + E(t.Release) + "</a> <a href=\"/label/" + Catalogue.Slug(t.Label) + "\">" + E(t.Label) + "</a> <a href=\"/genre/"
                + Catalogue.Slug(t.Genre) + "\">" + E(Catalogue.StoreGenre("Soundeo", t)) + "</a> <i>" + t.Bpm + "</i> <i>date</i> " + t.Released.ToString("yyyy-MM-dd") + "</span></div>"
                + "<button class=\"play\" data-track-id=\"" + StoreId(t) + "\" data-track-url=\"https://soundeo.com/track/preview/" + StoreId(t) + ".mp3\">Play</button></div>\n"))
                + pagination));
        }

        private static string PageQuery(Request request, int page)
        {
            var query = System.Web.HttpUtility.ParseQueryString(request.Raw.Url.Query);
            query["page"] = page.ToString();
            return query.ToString();
        }

        #endregion

        #region Traxsource (listings, track pages, playlist script)

        private bool Traxsource(Request request)
        {
            var parts = request.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (request.Host == "w-static.traxsource.com")
            {
                var t = request.Path == "/scripts/playlist.php" ? ById(request.Query["tracks"]) : null;
                if (t == null)
                {
                    return Media(request);
                }

                request.Reply(200, "application/javascript", "var playlist = [{ title: \"" + t.FullTitle.Replace("\"", "'") + "\", mp3: \"https://w-static.traxsource.com/previews/" + StoreId(t) + ".mp3\" }];");
                return true;
            }

            if (request.Path == "/just-added")
            {
                var genres = (request.Query["gf"] ?? "").Split(',');
                return TraxsourceListing(request, genres.Contains("28") ? Catalogue.StoreTracks("TraxsourceStems", null) : Catalogue.StoreTracks("Traxsource", genres));
            }

            if (parts.Length == 5 && parts[0] == "genre" && parts[3] == "top" && parts[4] == "tracks")
            {
                return TraxsourceListing(request, Catalogue.StoreTracks("Traxsource", new[] { parts[1] }).OrderBy(t => t.Id).ToList());
            }

            if (request.Path == "/search/tracks")
            {
                return TraxsourceListing(request, Catalogue.Search("Traxsource", request.Query["term"]));
            }

            if (parts.Length == 3 && parts[0] == "track" && ById(parts[1]) != null)
            {
                var t = ById(parts[1]);
                return ReplyHtml(request, Document("<title>" + E(t.FullTitle) + "</title><meta property=\"og:image\" content=\"https://geo-static.traxsource.com/files/images/" + ReleaseId(t) + ".jpg\">",
                    "<div class=\"tr-info\"><div class=\"ttl-info ellip\"><a href=\"/release/" + ReleaseId(t) + "\">" + E(t.Release) + "</a></div></div>\n<div class=\"tr-details\"><table><tr><td>"
                    + E(t.Artist) + "</td></tr></table><table><tr><th>Label</th><th>Cat</th><th>Released</th><th>Length</th><th>Key</th><th>BPM</th></tr><tr><td>" + E(t.Label)
                    + "</td><td>" + E(t.CatNo) + "</td><td>" + t.Released.ToString("yyyy-MM-dd") + "</td><td>6:00</td><td>-</td><td>" + t.Bpm + "</td></tr></table></div>"));
            }

            return Media(request);
        }

        private bool TraxsourceListing(Request request, List<CatalogueTrack> tracks)
        {
            const int perPage = 100;
            var number = PageNumber(request, "page");
            var next = tracks.Count > number * perPage ? "<span class=\"next\"><a href=\"#\" data-pg=\"" + (number + 1) + "\">Next</a></span>" : "";
            return ReplyHtml(request, Document("<title>Traxsource</title>", string.Concat(Page(tracks, number, perPage).Select(t =>
                "<div class=\"trk-row\" data-trid=\"" + StoreId(t) + "\"><div class=\"trk-cell title\"><a href=\"/track/" + StoreId(t) + "/" + t.Slug + "\">" + E(t.FullTitle) + "</a></div>"
                + "<div class=\"trk-cell artists\"><a class=\"com-artists\" href=\"/artist/" + Catalogue.Slug(t.Artist) + "\">" + E(t.Artist) + "</a></div>"
                + "<div class=\"trk-cell label\"><a href=\"/label/" + Catalogue.Slug(t.Label) + "\">" + E(t.Label) + "</a></div>"
                + "<div class=\"trk-cell genre\"><a href=\"/genre\">" + E(Catalogue.StoreGenre("Traxsource", t)) + "</a></div>"
                + "<div class=\"trk-cell r-date\">" + t.Released.ToString("yyyy-MM-dd") + "</div><div class=\"trk-cell buy\"><span class=\"price\">" + Money("$", t.Price) + "</span></div></div>\n"))
                + "<div class=\"page-nav\">" + next + "</div>"));
        }

        #endregion

        #region What People Play (release listings, release track lists)

        private bool WhatPeoplePlay(Request request)
        {
            var path = request.Path;
            if (path.StartsWith("/genres/null/id/all/order/releasedate/items/50/") || path.StartsWith("/stems/null/id/all/order/releasedate/items/50/"))
            {
                var stems = path.StartsWith("/stems/");
                return WppListing(request, Catalogue.StoreTracks(stems ? "WhatPeoplePlayStems" : "What People Play", null), PathPage(path, "page"), false, stems);
            }

            if (path.StartsWith("/topseller_all/"))
            {
                return WppListing(request, Catalogue.StoreTracks("What People Play", null).OrderBy(t => t.Id).ToList(), 1, false, false);
            }

            if (path.StartsWith("/search/releases/") && path.Contains("/showall"))
            {
                var term = path.Substring(17, path.IndexOf("/showall", StringComparison.Ordinal) - 17);
                var form = System.Web.HttpUtility.ParseQueryString(request.BodyText());
                var words = string.Join(" ", new[] { term }.Concat(form.GetValues("search") ?? new string[0]));
                return WppListing(request, Catalogue.Search("What People Play", words), PathPage(path, "showall"), true, false);
            }

            var parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 5 && parts[0] == "player" && parts[1] == "getJsonReleaseList" && ReleaseById(parts[2]) != null)
            {
                var release = ReleaseById(parts[2]);
                return ReplyJson(request, new
                {
                    releaselist = ReleaseTracks(release.Release).Select(t => new
                    {
                        track_id = StoreId(t).ToString(),
                        name = t.Artist,
                        title = t.FullTitle,
                        price = Number(t.Price),
                        path = "/previews/" + StoreId(t),
                        bpm = t.Bpm
                    })
                });
            }

            if (parts.Length == 2 && parts[0] == "release" && ReleaseById(parts[1]) != null)
            {
                var release = ReleaseById(parts[1]);
                return ReplyHtml(request, Document("<title>" + E(release.Release) + "</title>", "<h1>" + E(release.Artist + " - " + release.Release) + "</h1>"));
            }

            return Media(request);
        }

        private static int PathPage(string path, string token)
        {
            var index = path.IndexOf(token + "/", StringComparison.Ordinal);
            int page;
            return index >= 0 && int.TryParse(path.Substring(index + token.Length + 1).Trim('/'), out page) ? page : 1;
        }

        private bool WppListing(Request request, List<CatalogueTrack> tracks, int page, bool search, bool stems)
        {
            var releases = Page(Releases(tracks), page, 50);
            var listing = string.Concat(releases.Select((r, i) =>
                "<div class=\"listItem" + (i % 2 == 1 ? " listItem_bgCol" : " ") + "\">"
                + "<div class=\"headline\"><div class=\"headline_1\">" + r[0].Released.ToString("dd-MM-yyyy") + " | " + E(r[0].CatNo) + "</div><div class=\"headline_3\">"
                + E(Catalogue.StoreGenre(stems ? "WhatPeoplePlayStems" : "What People Play", r[0])) + "</div></div>"
                + "<div class=\"col_1\"><div class=\"col_1_topDiv\"><div class=\"img\"><a href=\"/release/" + ReleaseId(r[0]) + "\"><img src=\"/images/medium/" + ReleaseId(r[0])
                + ".jpg\"></a></div><div class=\"text\"><a href=\"/artist\">" + E(r[0].Artist) + "</a><a href=\"/release/" + ReleaseId(r[0]) + "\">" + E(r[0].Release)
                + "</a><a href=\"/label\">" + E(r[0].Label) + "</a></div></div></div>"
                + "<div class=\"col_2\"><div><p><a href=\"/release/" + ReleaseId(r[0]) + "\">" + E(r[0].Release) + "</a></p></div></div>"
                + "<div class=\"foot\"><div class=\"playaddalltoplayer\">"
                + (search ? "<a href=\"#\" onclick=\"playRelease('" + ReleaseId(r[0]) + "');\">Play</a>" : "<a href=\"javascript:playRelease(" + ReleaseId(r[0]) + ");\">Play</a>")
                + "</div></div></div>\n"));
            return ReplyHtml(request, Document("<title>What People Play</title>", listing));
        }

        #endregion

        #region Amazon (Product Advertising API ItemSearch)

        private bool Amazon(Request request)
        {
            // Only the presence of a Signature is checked here, whereas the Product Advertising
            // API also verifies the request's HMAC signature against the secret key and rejects a
            // request whose signature does not match.
            if (request.Path != "/onca/xml" || request.Query["Operation"] != "ItemSearch" || string.IsNullOrEmpty(request.Query["Signature"]))
            {
                return false;
            }

            var tracks = Catalogue.Search("AmazonMp3", request.Query["Keywords"]);
            var page = PageNumber(request, "ItemPage");
            var items = string.Concat(Page(tracks, page, 10).Select(t =>
                "<Item><ASIN>B0" + StoreId(t) + "</ASIN><DetailPageURL>https://www.amazon.com/dp/B0" + StoreId(t) + "</DetailPageURL><LargeImage><URL>https://images-na.ssl-images-amazon.com/images/I/"
                + ReleaseId(t) + ".jpg</URL></LargeImage><ItemAttributes><Creator Role=\"Primary Contributor\">" + E(t.Artist) + "</Creator><Genre>" + E(Catalogue.StoreGenre("AmazonMp3", t))
                + "</Genre><Label>" + E(t.Label) + "</Label><ReleaseDate>" + t.Released.ToString("yyyy-MM-dd") + "</ReleaseDate><Title>" + E(t.FullTitle) + "</Title></ItemAttributes>"
                + "<OfferSummary><LowestNewPrice><Amount>" + (int)(t.Price * 100) + "</Amount><CurrencyCode>USD</CurrencyCode><FormattedPrice>" + Money("$", t.Price)
                + "</FormattedPrice></LowestNewPrice></OfferSummary></Item>"));
            request.Reply(200, "text/xml", "<?xml version=\"1.0\" ?><ItemSearchResponse xmlns=\"http://webservices.amazon.com/AWSECommerceService/2011-08-01\"><Items><Request><IsValid>True</IsValid></Request>"
                                           + "<TotalResults>" + tracks.Count + "</TotalResults><TotalPages>" + Math.Max(1, (tracks.Count + 9) / 10) + "</TotalPages>" + items + "</Items></ItemSearchResponse>");
            return true;
        }

        #endregion
    }
}
