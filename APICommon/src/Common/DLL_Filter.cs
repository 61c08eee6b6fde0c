/*
 * Defines one include-or-exclude rule for tracks using plain strings: a Key that names the track
 * field, a Type that names the comparison, and a Value to compare against. It serialises to XML
 * under a Filter root. Matches reads the field chosen by Key from a DLL_Track and runs Inspect on
 * it, or on each genre. ShouldExclude then turns that match into a keep-or-drop decision using the
 * inclusive flag. Key and Type are checked against fixed lower-case strings, so a filter with any
 * other spelling never matches.
 */
using System;
using System.Xml.Serialization;


namespace APICommon.Common
{
    /// <summary>
    /// XmlSerializer writes the public properties below, each under the element name in its
    /// XmlElement attribute; TrackFilter uses the same root name.
    /// </summary>
    [Serializable()]
    [XmlRootAttribute("Filter")]
    public class DLL_Filter
    {
        #region XML serialized fields
        /// <summary>
        /// True keeps only matching tracks and false drops matching tracks, as ShouldExclude
        /// applies it.
        /// </summary>
        private bool _inclusive;

        [XmlElement("Inclusive")]
        public bool Inclusive
        {
            get { return _inclusive; }
            set { _inclusive = value; }
        }

        /// <summary>
        /// Matches recognises only "artist", "remixer", "label" and "genre", and the switch
        /// compares them case-sensitively.
        /// </summary>
        private string sKey;

        [XmlElement("Key")]
        public string Key
        {
            get { return sKey; }
            set { sKey = value; }
        }

        private string sValue;

        [XmlElement("Value")]
        public string Value
        {
            get { return sValue; }
            set { sValue = value; }
        }

        /// <summary>
        /// Inspect recognises only "contains", "equals" and "is only", case-sensitively; any other
        /// text makes every comparison fail.
        /// </summary>
        private string sType;

        [XmlElement("Type")]
        public string Type
        {
            get { return sType; }
            set { sType = value; }
        }
        #endregion

        /// <summary>
        /// Parameterless constructor used by XmlSerializer; starts as an exclude filter with empty
        /// strings, so the string comparisons get non-null operands.
        /// </summary>
        public DLL_Filter()
        {
            _inclusive = false;
            sKey = "";
            sValue = "";
            sType = "";
        }

        public DLL_Filter(string setKey, string setValue, string setType)
        {
            _inclusive = false;
            sKey = setKey;
            sValue = setValue;
            sType = setType;
        }

        /// <summary>
        /// Passing a bool as the second argument picks this overload instead of the string action
        /// overload below.
        /// </summary>
        public DLL_Filter(string setKey, bool inclusive, string setValue, string setType )
        {
            _inclusive = inclusive;
            sKey = setKey;
            sValue = setValue;
            sType = setType;
        }

        /// <summary>
        /// The action text goes through SetAction, so only "include" in any letter case makes the
        /// filter inclusive; action must not be null because SetAction calls ToLower on it.
        /// </summary>
        public DLL_Filter(string setKey, string action, string setValue, string setType)
        {
            SetAction(action);
            sKey = setKey;
            sValue = setValue;
            sType = setType;
        }

        public bool IsInclude()
        {
            return _inclusive;
        }

        public bool IsExclude()
        {
            return !_inclusive;
        }

        public string GetFilterType()
        {
            return sType;
        }

        public string GetValue()
        {
            return sValue;
        }

        public void SetInclusive(bool inclusive)
        {
            _inclusive = inclusive;
        }
    
        /// <summary>
        /// Lower-cases the action first, so "Include" and "INCLUDE" both give true; every other
        /// string, including "exclude" or a misspelling, gives false.
        /// </summary>
        public void SetAction(string action)
        {
            if (action.ToLower().Equals("include"))
            {
                _inclusive = true;
            }
            else
            {
                _inclusive = false;
            }
        }

        public void SetFilterType(string setFilterType)
        {
            sType = setFilterType;
        }

        public void SetValue(string setValue)
        {
            sValue = setValue;
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison of the key, unlike Inspect, which ignores case when
        /// checking values.
        /// </summary>
        public bool HasKey(string key)
        {
            if( sKey.Equals( key ) )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares key and value exactly and ignores Type and the inclusive flag, so filters that
        /// differ only in action or mode count as equal here.
        /// </summary>
        public bool Equals(string thisKey, string thisValue)
        {
            if ( sKey.Equals( thisKey ) && sValue.Equals( thisValue ))
            {
                return true;
            }
            return false;
        }

        public bool Equals(string thisKey, string thisValue, string thisType)
        {
            if (sKey.Equals(thisKey) && sValue.Equals(thisValue) && sType.Equals(thisType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// An inclusive filter excludes tracks that do not match, and an exclusive one excludes
        /// tracks that do. Example: inclusive, key "artist", type "contains", value "daft"; a track
        /// by "Daft Punk" matches, so this returns false and the track is kept. A filter with an
        /// unknown key never matches, so an inclusive one excludes every track.
        /// </summary>
        public bool ShouldExclude(DLL_Track oTrackToCompare)
        {
            bool bMatch = Matches(oTrackToCompare);
            if (_inclusive)
            {
                return !bMatch;
            }
            else
            {
                return bMatch;
            }
        }
  
        public string GetActionString()
        {
            if ( IsInclude() )
            {
                return "Include";
            }
            else
            {
                return "Exclude";
            }
        }

        /// <summary>
        /// Returns true only when the field chosen by the key passes Inspect; any key without a
        /// case falls through to false.
        /// </summary>
        public bool Matches(DLL_Track oTrackToCompare)
        {
            switch (sKey)
            {
                case "artist":
                    {
                        if (Inspect(oTrackToCompare.Artist))
                        {
                            return true;
                        }
                    }
                    break;
                case "remixer":
                    {
                        if (Inspect(oTrackToCompare.Remixer))
                        {
                            return true;
                        }
                    }
                    break;
                case "label":
                    {
                        if (Inspect(oTrackToCompare.PublishingLabel))
                        {
                            return true;
                        }
                    }
                    break;
                case "genre":
                    {
                        //need to loop!
                        int iGenresMatching = 0;
                        // Counts the genres that pass Inspect, and the count decides the result by
                        // mode; Genres is enumerated directly, so it must not be null.
                        foreach (string sGenre in oTrackToCompare.Genres)
                        {
                            if (Inspect(sGenre))
                            {
                                iGenresMatching++;
                            }
                        }

                        // With "equals" or "is only", every genre must pass. Example: genres
                        // [House, Techno] with value "house" give 1 of 2, so no match, while
                        // [House] gives 1 of 1, a match. A track with no genres gives 0 == 0 and
                        // also matches.
                        if (sType.Equals("equals") || sType.Equals("is only"))
                        {
                            if (iGenresMatching == oTrackToCompare.Genres.Count)
                            {
                                return true;
                            }
                        }

                        // "contains" needs at least one passing genre, so a track with no genres
                        // never matches.
                        if (sType.Equals("contains") && iGenresMatching > 0)
                        {
                            return true;
                        }
                    }
                    break;

            }
            return false;
        }

        /// <summary>
        /// A null field never matches. Both sides are lower-cased, so case is ignored. "equals" and
        /// "is only" compare the same way here and differ only in the genre handling in Matches.
        /// Example: type "contains", value "Tech", field "Deep Tech House" gives a substring hit
        /// and true. An empty value with "contains" matches any non-null field.
        /// </summary>
        private bool Inspect(string sValueToInspect)
        {
            if (sValueToInspect != null)
            {
                switch (sType)
                {
                    case "contains":
                        {
                            if (sValueToInspect.ToLower().Contains(sValue.ToLower()))
                            {
                                return true;
                            }
                        }
                        break;
                    case "equals":
                        {
                            if (sValueToInspect.ToLower().Equals(sValue.ToLower()))
                            {
                                return true;
                            }
                        }
                        break;
                    case "is only":
                        {
                            if (sValueToInspect.ToLower().Equals(sValue.ToLower()))
                            {
                                return true;
                            }
                        }
                        break;
                }
            }
            return false;
        }
    }
}
