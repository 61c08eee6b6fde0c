/*
 * Typed form of the track filter rule: the field to test and the comparison mode are FilterKey and
 * FilterType enum values, with an include or exclude flag and a comparison value, serialised to
 * XML under a Filter root. A string-based DLL_Filter can be converted through the constructor that
 * takes one. Matches selects a DLL_Track field by key and runs Inspect on it or on every genre,
 * and ShouldExclude turns the match into a keep-or-drop decision using the inclusive flag. The
 * matching logic mirrors DLL_Filter's, with enum cases in place of string cases.
 */
using System;
using System.Xml.Serialization;

namespace APICommon.Common
{
    /// <summary>
    /// Shares the root element name Filter, and the element names Inclusive, Key, Value and Type,
    /// with DLL_Filter.
    /// </summary>
    [Serializable()]
    [XmlRootAttribute("Filter")]
    public class TrackFilter
    {
        #region XML serialized fields
        private bool _inclusive;

        [XmlElement("Inclusive")]
        public bool Inclusive
        {
            get { return _inclusive; }
            set { _inclusive = value; }
        }

        /// <summary>
        /// Defaults to FilterKey.None, which has no case in Matches, so a default filter never
        /// matches a track.
        /// </summary>
        private FilterKey _key;

        [XmlElement("Key")]
        public FilterKey Key
        {
            get { return _key; }
            set { _key = value; }
        }

        private string _value;

        [XmlElement("Value")]
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Defaults to FilterType.Equals; a value with no case in Inspect makes every comparison
        /// fail.
        /// </summary>
        private FilterType _type;

        [XmlElement("Type")]
        public FilterType Type
        {
            get { return _type; }
            set { _type = value; }
        }
        #endregion

        /// <summary>
        /// Parameterless constructor used by XmlSerializer; starts as an exclude filter with an
        /// empty value and the Equals mode.
        /// </summary>
        public TrackFilter()
        {
            _inclusive = false;
            _key = FilterKey.None;
            _value = "";
            _type = FilterType.Equals;
        }

        /// <summary>
        /// Copies the flag and value, and converts the legacy Key and Type strings into enum values
        /// through CommonHelper.GetValueFromEnumDescription; legacyFilter must not be null because
        /// its properties are read directly.
        /// </summary>
        public TrackFilter(DLL_Filter legacyFilter)
        {
            _inclusive = legacyFilter.Inclusive;
            _key = CommonHelper.GetValueFromEnumDescription<FilterKey>(legacyFilter.Key);
            _value = legacyFilter.Value;
            _type = CommonHelper.GetValueFromEnumDescription<FilterType>(legacyFilter.Type);
        }

        public TrackFilter(FilterKey setKey, string setValue, FilterType setType)
        {
            _inclusive = false;
            _key = setKey;
            _value = setValue;
            _type = setType;
        }

        public TrackFilter(FilterKey setKey, bool inclusive, string setValue, FilterType setType)
        {
            _inclusive = inclusive;
            _key = setKey;
            _value = setValue;
            _type = setType;
        }

        /// <summary>
        /// Only the action "include", in any case, makes the filter inclusive; action must not be
        /// null because SetAction lower-cases it.
        /// </summary>
        public TrackFilter(FilterKey setKey, string action, string setValue, FilterType setType)
        {
            SetAction(action);
            _key = setKey;
            _value = setValue;
            _type = setType;
        }

        public bool IsInclude()
        {
            return _inclusive;
        }

        public bool IsExclude()
        {
            return !_inclusive;
        }

        public FilterType GetFilterType()
        {
            return _type;
        }

        public string GetValue()
        {
            return _value;
        }

        public void SetInclusive(bool inclusive)
        {
            _inclusive = inclusive;
        }

        /// <summary>
        /// Every string other than "include" after lower-casing, including "exclude" and
        /// misspellings, makes the filter exclusive.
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

        public void SetFilterType(FilterType setFilterType)
        {
            _type = setFilterType;
        }

        public void SetValue(string setValue)
        {
            _value = setValue;
        }

        public bool HasKey(FilterKey key)
        {
            if (_key.Equals(key))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exact, case-sensitive value comparison that ignores the comparison mode and the action.
        /// </summary>
        public bool Equals(FilterKey thisKey, string thisValue)
        {
            if (_key.Equals(thisKey) && _value.Equals(thisValue))
            {
                return true;
            }
            return false;
        }

        public bool Equals(FilterKey thisKey, string thisValue, FilterType thisType)
        {
            if (_key.Equals(thisKey) && _value.Equals(thisValue) && _type.Equals(thisType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares all four serialised fields, with the value compared case-sensitively. This is
        /// an overload, not an override of Object.Equals, so List.Contains and other default
        /// equality checks still compare references.
        /// </summary>
        public bool Equals(TrackFilter filter)
        {
            if (_inclusive.Equals(filter.Inclusive) && _key.Equals(filter.Key) && _value.Equals(filter.Value) && _type.Equals(filter.Type))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Inclusive filters exclude tracks that do not match, and exclusive ones exclude tracks
        /// that do. Example: exclusive, key Label, type Equals, value "xyz records"; a track on
        /// "XYZ Records" matches case-insensitively and is excluded. An inclusive filter with key
        /// None excludes every track, because Matches always returns false for it.
        /// </summary>
        public bool ShouldExclude(DLL_Track oTrackToCompare)
        {
            bool match = Matches(oTrackToCompare);
            if (_inclusive)
            {
                return !match;
            }
            else
            {
                return match;
            }
        }

        public string GetActionString()
        {
            if (IsInclude())
            {
                return "Include";
            }
            else
            {
                return "Exclude";
            }
        }

        /// <summary>
        /// Returns true only when the field chosen by the key passes Inspect; None and any other
        /// key without a case give false.
        /// </summary>
        public bool Matches(DLL_Track oTrackToCompare)
        {
            switch (_key)
            {
                case FilterKey.Artist:
                    {
                        if (Inspect(oTrackToCompare.Artist))
                        {
                            return true;
                        }
                    }
                    break;
                case FilterKey.Remixer:
                    {
                        if (Inspect(oTrackToCompare.Remixer))
                        {
                            return true;
                        }
                    }
                    break;
                case FilterKey.Label:
                    {
                        if (Inspect(oTrackToCompare.PublishingLabel))
                        {
                            return true;
                        }
                    }
                    break;
                case FilterKey.Genre:
                    {
                        //need to loop!
                        int iGenresMatching = 0;
                        // Counts the genres that pass Inspect; Genres is enumerated directly, so
                        // it must not be null.
                        foreach (string sGenre in oTrackToCompare.Genres)
                        {
                            if (Inspect(sGenre))
                            {
                                iGenresMatching++;
                            }
                        }

                        // Equals and IsOnly require every genre to pass. Genres [Trance,
                        // Progressive] with value "trance" give 1 against 2, so no match. An empty
                        // genre list gives 0 == 0 and matches.
                        if (_type.Equals(FilterType.Equals) || _type.Equals(FilterType.IsOnly))
                        {
                            if (iGenresMatching == oTrackToCompare.Genres.Count)
                            {
                                return true;
                            }
                        }

                        // Contains needs at least one passing genre, so a track with no genres
                        // does not match.
                        if (_type.Equals(FilterType.Contains) && iGenresMatching > 0)
                        {
                            return true;
                        }
                    }
                    break;

            }
            return false;
        }

        /// <summary>
        /// Lower-cases both sides, so comparisons ignore case, and a null field never matches.
        /// Equals and IsOnly treat a single string identically and differ only in the genre
        /// handling above. With Contains, an empty value matches any non-null field, since every
        /// string contains the empty string.
        /// </summary>
        private bool Inspect(string sValueToInspect)
        {
            if (sValueToInspect != null)
            {
                switch (_type)
                {
                    case FilterType.Contains:
                        {
                            if (sValueToInspect.ToLower().Contains(_value.ToLower()))
                            {
                                return true;
                            }
                        }
                        break;
                    case FilterType.Equals:
                        {
                            if (sValueToInspect.ToLower().Equals(_value.ToLower()))
                            {
                                return true;
                            }
                        }
                        break;
                    case FilterType.IsOnly:
                        {
                            if (sValueToInspect.ToLower().Equals(_value.ToLower()))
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
