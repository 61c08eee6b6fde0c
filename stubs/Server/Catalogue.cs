// The stand-in's music: tracks, releases, DJ charts and each store's genres, read from catalogue.tsv.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace StubServer
{
    public class CatalogueTrack
    {
        public int Id;
        public string Artist, Title, Mix, Remixer, Label, Release, CatNo, Genre;
        public int Age, Bpm;
        public decimal Price;

        public DateTime Released
        {
            get { return DateTime.Today.AddDays(-Age); }
        }

        /// <summary>The title as stores show it: "Title (Mix)".</summary>
        public string FullTitle
        {
            get { return string.IsNullOrEmpty(Mix) ? Title : Title + " (" + Mix + ")"; }
        }

        public string Slug
        {
            get { return Catalogue.Slug(Title); }
        }
    }

    public class CatalogueChart
    {
        public string Id, Name, DJ, Genre;
        public int Age;
        public List<int> TrackIds;
    }

    public class Catalogue
    {
        public readonly List<CatalogueTrack> Tracks = new List<CatalogueTrack>();
        public readonly List<CatalogueChart> Charts = new List<CatalogueChart>();
        /// <summary>Units of each currency a US dollar buys.</summary>
        public readonly Dictionary<string, decimal> UsdRates = new Dictionary<string, decimal>();
        /// <summary>Address prefix -> country code and name.</summary>
        private readonly List<string[]> _countries = new List<string[]>();
        public string LatestVersion;
        /// <summary>Store, login, password of the store accounts the stand-in knows.</summary>
        public readonly List<string[]> Accounts = new List<string[]>();
        /// <summary>Store name -> catalogue genre -> the store's genre key and value.</summary>
        private readonly Dictionary<string, Dictionary<string, KeyValuePair<string, string>>> _storeGenres =
            new Dictionary<string, Dictionary<string, KeyValuePair<string, string>>>();

        public static Catalogue Load(string path)
        {
            var catalogue = new Catalogue();
            foreach (var line in File.ReadAllLines(path).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                var cells = line.Split('\t');
                switch (cells[0])
                {
                    case "track":
                        catalogue.Tracks.Add(new CatalogueTrack
                        {
                            Id = int.Parse(cells[1]), Artist = cells[2], Title = cells[3], Mix = cells[4], Remixer = cells[5],
                            Label = cells[6], Release = cells[7], CatNo = cells[8], Genre = cells[9], Age = int.Parse(cells[10]),
                            Bpm = int.Parse(cells[11]), Price = decimal.Parse(cells[12], CultureInfo.InvariantCulture)
                        });
                        break;
                    case "chart":
                        catalogue.Charts.Add(new CatalogueChart
                        {
                            Id = cells[1], Name = cells[2], DJ = cells[3], Genre = cells[4], Age = int.Parse(cells[5]),
                            TrackIds = cells[6].Split(',').Select(int.Parse).ToList()
                        });
                        break;
                    case "rate":
                        catalogue.UsdRates[cells[1]] = decimal.Parse(cells[2], CultureInfo.InvariantCulture);
                        break;
                    case "country":
                        catalogue._countries.Add(cells.Skip(1).ToArray());
                        break;
                    case "account":
                        catalogue.Accounts.Add(cells.Skip(1).ToArray());
                        break;
                    case "version":
                        catalogue.LatestVersion = cells[1];
                        break;
                    case "genre":
                        foreach (var storeGenre in cells.Skip(2).Select(c => c.Split('|')))
                        {
                            if (!catalogue._storeGenres.ContainsKey(storeGenre[0]))
                            {
                                catalogue._storeGenres[storeGenre[0]] = new Dictionary<string, KeyValuePair<string, string>>();
                            }

                            catalogue._storeGenres[storeGenre[0]][cells[1]] = new KeyValuePair<string, string>(storeGenre[1], storeGenre[2]);
                        }

                        break;
                }
            }

            return catalogue;
        }

        public CatalogueTrack Track(int id)
        {
            return Tracks.FirstOrDefault(t => t.Id == id);
        }

        /// <summary>The country code and name for an IP address (the longest matching prefix), or null.</summary>
        public string[] Country(string ip)
        {
            var match = _countries.Where(c => ip.StartsWith(c[0])).OrderByDescending(c => c[0].Length).FirstOrDefault();
            return match == null ? null : new[] { match[1], match[2] };
        }

        /// <summary>Lets the geo-IP answer the country for addresses starting with the prefix.</summary>
        public void AddCountry(string prefix, string code, string name)
        {
            _countries.Add(new[] { prefix, code, name });
        }

        /// <summary>The store's genre key for the track's genre, or null when the store does not list it.</summary>
        public string StoreGenre(string store, CatalogueTrack track)
        {
            KeyValuePair<string, string> genre;
            return _storeGenres[store].TryGetValue(track.Genre, out genre) ? genre.Key : null;
        }

        /// <summary>
        /// The store's tracks in any of the given genre values (its genre keys when byKey), newest first;
        /// every track the store lists for null.
        /// </summary>
        public List<CatalogueTrack> StoreTracks(string store, IEnumerable<string> genreValues, bool byKey = false)
        {
            Dictionary<string, KeyValuePair<string, string>> genres;
            if (!_storeGenres.TryGetValue(store, out genres))
            {
                genres = Tracks.Select(t => t.Genre).Distinct().ToDictionary(g => g, g => new KeyValuePair<string, string>(g, g));
            }

            var wanted = genreValues == null ? null : new HashSet<string>(genreValues, StringComparer.OrdinalIgnoreCase);
            return Tracks.Where(t => genres.ContainsKey(t.Genre)
                                     && (wanted == null || wanted.Contains(byKey ? genres[t.Genre].Key : genres[t.Genre].Value)))
                .OrderBy(t => t.Age).ThenBy(t => t.Id).ToList();
        }

        /// <summary>The tracks whose artist, title, mix, label or release holds every word of the term.</summary>
        public List<CatalogueTrack> Search(string store, string term)
        {
            var words = Words(term);
            return StoreTracks(store, null).Where(t =>
            {
                var text = Words(string.Join(" ", t.Artist, t.Title, t.Mix, t.Remixer, t.Label, t.Release));
                return words.Length > 0 && words.All(text.Contains);
            }).ToList();
        }

        private static string[] Words(string text)
        {
            return Regex.Split((text ?? "").ToLowerInvariant(), @"\W+").Where(w => w.Length > 0).ToArray();
        }

        public static string Slug(string text)
        {
            return new string(text.ToLowerInvariant().Select(c => char.IsLetterOrDigit(c) ? c : '-').ToArray()).Trim('-');
        }
    }
}
