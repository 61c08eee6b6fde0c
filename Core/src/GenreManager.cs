using System.Collections.Generic;

namespace Core
{
    /// <summary>
    /// Groups store-specific genre names under one shared genre name. The table is built once, on
    /// first use.
    /// </summary>
    public static class GenreManager
    {
        private static Dictionary<string, List<string>> _genreMappings;

        /// <summary>
        /// Gets the current mappings of source genre to super genres
        /// </summary>
        public static Dictionary<string, List<string>> GenreMappings
        {
            get
            {
                // Lazy set-up is not guarded by a lock, so concurrent first calls may each build
                // the table.
                if (_genreMappings == null)
                {
                    SetMappings();
                }

                return _genreMappings;
            }
        }

        /// <summary>
        /// Maps the source genres to the super genres.
        /// Called on intialisation and when source configurations are updated.
        /// </summary>
        private static void SetMappings()
        {
            _genreMappings = new Dictionary<string, List<string>>();
            _genreMappings.Add("Ambient", new List<string> {"Ambient/Drone"});
            _genreMappings.Add("Breakbeat", new List<string> {"Beats", "Breaks"});
            _genreMappings.Add("Broken Beat/Nu Jazz/Nu Soul",
                new List<string> {"Broken Beat / Nu-Jazz", "Broken Beat/Nu-Jazz", "Broken Beat/Nu Jazz"});
            _genreMappings.Add("Chill Out / Lounge",
                new List<string>
                {"Chill Out", "Lounge", "Lounge / Chill Out", "Downtempo", "Downtempo: vocal/lounge/dub"});
            _genreMappings.Add("Classics", new List<string> {"Classic House"});
            _genreMappings.Add("DJ Tools/Acappellas", new List<string> {"DJ Tools and Acapellas", "DJ Tools"});
            _genreMappings.Add("Drum and Bass",
                new List<string> {"Drum & Bass", "Drum And Bass", "Drum+Bass", "Drum & bass", "Drum &amp; Bass"});
            _genreMappings.Add("Dubstep", new List<string> {"Dubstep/Breaks"});
            _genreMappings.Add("Electro House", new List<string> {"Electro", "Electro house/Electroclash"});
            _genreMappings.Add("Electronica", new List<string> {"Electronic", "Experimental/Electronic"});
            _genreMappings.Add("Hardcore / Hard Techno",
                new List<string> {"Hard Techno", "Hardcore", "UK Hardcore/Nu Rave"});
            _genreMappings.Add("Hardstyle/Jumpstyle", new List<string> {"Hardstyle"});
            _genreMappings.Add("Hip Hop/R&B",
                new List<string> {"R&B / Hip Hop", "Hip-Hop / R&amp;B", "Hip-Hop / R&B"});
            _genreMappings.Add("Hip Hop/Rap", new List<string> {"Hip-Hop", "Hip-Hop/Rap", "HipHop", "Hip Hop"});
            _genreMappings.Add("Indie Dance / Nu Disco",
                new List<string>
                {"Indie Dance/Nu Disco", "IndieDance/Alternative", "Nu Disco / Indie Dance", "Nu Disco / Soul"});
            // Some stores send HTML-escaped names, so the "&amp;" forms are listed alongside the
            // plain ones.
            _genreMappings.Add("Melodic House & Techno", new List<string> {"Melodic House &amp; Techno"});
            _genreMappings.Add("Minimal", new List<string> {"Minimal/Tech House"});
            _genreMappings.Add("Pop", new List<string> {"Pop / Rock", "Euro Dance/Pop Dance", "Pop Trance"});
            _genreMappings.Add("Psychedelic Trance/Goa Trance",
                new List<string> {"Psy Trance", "Psy-Trance", "Psy/Goa Trance"});
            _genreMappings.Add("Reggae / Dub",
                new List<string>
                {"Reggae Classic/Oldies/Ska", "Reggae/ Dub", "Roots Reggae/Lovers Rock/One Drop", "Reggae"});
            _genreMappings.Add("Sounds, Samples & Loops", new List<string> {"Sample Packs"});
            _genreMappings.Add("Soul / Funk / Disco", new List<string> {"Soul+Funk"});
            _genreMappings.Add("Tech House", new List<string> {"TechHouse"});
            _genreMappings.Add("UK Funky/ Garage", new List<string> {"UK Funky/UK Garage/2 Step Garage"});
        }

        /// <summary>
        /// Converts any matching rawKey into its normalised Key.
        /// </summary>
        /// <param name="rawKey"></param>
        /// <returns></returns>
        public static string GetNormalisedGenreKey(string rawKey)
        {
            // Matching is exact and case-sensitive. The first shared genre containing the raw name
            // wins, and unknown names are returned unchanged.
            foreach (var normalisedKey in GenreMappings.Keys)
            {
                foreach (var value in GenreMappings[normalisedKey])
                {
                    if (rawKey.Equals(value))
                    {
                        return normalisedKey;
                    }
                }
            }

            return rawKey;
        }

        /// <summary>
        /// Converts any matching normalised keys to their denormalised keys.
        /// This gives a complete list of genre keys in their original supplier format.
        /// </summary>
        /// <param name="normalisedGenreKeys"></param>
        /// <returns></returns>
        public static List<string> GetDenormalisedGenreList(List<string> normalisedGenreKeys)
        {
            var genres = new List<string>();

            // Each key is followed by itself, so unmapped keys still appear. For example, "Tech
            // House" gives ["TechHouse", "Tech House"].
            foreach (var normalisedKey in normalisedGenreKeys)
            {
                if (GenreMappings.ContainsKey(normalisedKey))
                {
                    genres.AddRange(GenreMappings[normalisedKey]);
                }
                genres.Add(normalisedKey);
            }
            return genres;
        }

        /// <summary>
        /// Given a source data provider name (e.g beatsource), a list of provider names and their genres
        /// and a list of providers, returns true if the genre matches any genre in the provider.
        /// 
        /// e.g. beatsource (normalised) "breakbeat". The corresponding provider+genre selected tracks
        /// [
        ///     "traxsource" : [ "Breaks" ],
        ///     "juno" : [ "Beats et Breaks"]
        /// ]
        /// </summary>
        /// <param name="normalisedGenreToTest"></param>
        /// <param name="datasourcesSelectedInUI"></param>
        /// <param name="activeDatasourcesAndGenres"></param>
        /// <returns></returns>
        public static bool GenreIsSelectedInADatasource(string normalisedGenreToTest, List<string> datasourcesSelectedInUI, SortedDictionary<string, List<string>> activeDatasourcesAndGenres)
        {
            foreach (var datasourceSelectedInUI in datasourcesSelectedInUI)
            {
                // Check if datasource is active
                if (activeDatasourcesAndGenres.ContainsKey(datasourceSelectedInUI))
                {
                    // Get the genres selected
                    foreach (var datasourceGenreToTest in activeDatasourcesAndGenres[datasourceSelectedInUI])
                    {
                        // The denormalised list is rebuilt for every genre tested. Datasources
                        // missing from activeDatasourcesAndGenres are skipped.
                        if (GetDenormalisedGenreList(new List<string>() { normalisedGenreToTest }).Contains(datasourceGenreToTest))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
