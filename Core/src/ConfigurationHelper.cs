using System;
using System.IO;
using System.Collections.Generic;
using APICommon.Common;
using log4net;
using System.Reflection;
using System.Diagnostics;

namespace Core
{
	/// <summary>
	/// Class to deal with (almost) all disk persistence of the NorthWindow application
	/// </summary>
	public class ConfigurationHelper
	{
		#region "Private fields"

		/// <summary>
		/// Full path to the history storage file.
		/// </summary>
		private readonly string sHistoryFilePath;

		/// <summary>
		/// Full path to the queued storage file.
		/// </summary>
		private readonly string sQueueFilePath;
		
		/// <summary>
		/// Full path to the shortlisted storage file.
		/// </summary>
		private readonly string sShortlistFilePath;

        /// <summary>
        /// Full path to the track filter storage file.
        /// </summary>
        private readonly string sFilterFilePath;
       
        /// <summary>
        /// Full path to the last fetch time storage file.
        /// </summary>
        private readonly string sLastFetchFilePath;

        /// <summary>
        /// Full path to the supressed genres storage file.
        /// </summary>
        private readonly string sSuppressedGenresFilePath;

        /// <summary>
        /// Full path to the application settings storage file.
        /// </summary>
        private readonly string sSettingsFilePath;
		#endregion

		#region "Protected fields"
        protected static readonly ILog objLogging = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		#endregion

		#region "Constants"
		/// <summary>
		/// The name of the serialised trackHistory storage file on disk.
		/// </summary>
		const string HistoryStorageName = "TrackHistory.dat";

		/// <summary>
		/// The name of the serialised trackQueue storage file on disk.
		/// </summary>
		const string QueueStorageName = "TrackQueue.dat";

		/// <summary>
		/// The name of the serialised trackShortlist storage file on disk.
		/// </summary>
		const string ShortlistStorageName = "TrackShortlist.dat";

        /// <summary>
        /// The name of the trackFilter storage file on disk.
        /// </summary>
        const string FilterStorageName = "Filters.dat";

        /// <summary>
        /// The name of the last fetch time storage file on disk.
        /// </summary>
        const string LastFetchStorageName = "LastFetchTimes.dat";

        /// <summary>
        /// The name of the supressed genres storage file on disk.
        /// </summary>
        const string SuppressedGenresStorageName = "SupressedGenres.dat";

        /// <summary>
        /// The name of the application settings storage file on disk.
        /// </summary>
        const string SettingsStorageName = "Settings.dat";

        /// <summary>
        /// The name of the whatsnew file.
        /// </summary>
        const string WhatsNewFileName = "WhatsNew.rtf";

        /// <summary>
        /// Name of whatsnew file
        /// </summary>
        public static string WhatsNewFilePath;

        /// <summary>
        /// Full path to where all the configuration storage files will be stored.
        /// </summary>
        public static string sConfigurationPath = "";

        /// <summary>
        /// Full path to where the application is installed.
        /// </summary>
        public static string sApplicationInstallPath = "";

        /// <summary>
        /// Location of any report of interest to be written to.
        /// </summary>
        public static string ApplicationReportLocation = "";
		#endregion

		/// <summary>
		/// Constructor for the ConfigurationHelper class.
		/// </summary>
		public ConfigurationHelper()
		{
            //Set full paths to storage files.
            sHistoryFilePath = Path.Combine(sConfigurationPath, HistoryStorageName);
            // All storage paths depend on sConfigurationPath at construction time. Set it first
            // with SetConfigurationPath, because later changes do not reach an instance that
            // already exists.
            sQueueFilePath = Path.Combine(sConfigurationPath, QueueStorageName);
            sShortlistFilePath = Path.Combine(sConfigurationPath, ShortlistStorageName);
            sFilterFilePath = Path.Combine(sConfigurationPath, FilterStorageName);
            sLastFetchFilePath = Path.Combine(sConfigurationPath, LastFetchStorageName);
            sSuppressedGenresFilePath = Path.Combine(sConfigurationPath, SuppressedGenresStorageName);
            sSettingsFilePath = Path.Combine(sConfigurationPath, SettingsStorageName);

		    // Create configuration directory if does not exist
            if (!Directory.Exists(sConfigurationPath))
            {
                // With the static default of "" still in place, the paths resolve against the
                // working directory, and CreateDirectory would throw on an empty path.
                Directory.CreateDirectory(sConfigurationPath);
            }
		}

        /// <summary>
        /// Return the queue storage path.
        /// </summary>
        public string GetPlaylistStoragePath()
        {
            return this.sQueueFilePath;
        }

        /// <summary>
        /// Return the shorlist storage path.
        /// </summary>
        public string GetShortlistStoragePath()
        {
            return this.sShortlistFilePath;
        }

        /// <summary>
        /// Set the path to where the configuration is stored.
        /// </summary>
        /// <param name="sNewPath">Path to where the configuration is stored.</param>
        public static void SetConfigurationPath(string sNewPath)
        {
            // Creates the directory immediately, so a path that cannot be created throws here
            // rather than on first save.
            sConfigurationPath = sNewPath;
            // Create configuration directory if does not exist
            if (!Directory.Exists(sConfigurationPath))
            {
                Directory.CreateDirectory(sConfigurationPath);
            }
        }

        /// <summary>
        /// Set the path to where the application report is stored.
        /// </summary>
        /// <param name="sNewPath">Path to where the application report is stored.</param>
        public static void SetApplicationReportLocation(string sNewPath)
        {
            ApplicationReportLocation = sNewPath;
            // Create report file directory if does not exist
            if (!Directory.Exists(ApplicationReportLocation))
            {
                Directory.CreateDirectory(ApplicationReportLocation);
            }
        }

        /// <summary>
        /// Set the path to where the application binaries are installed.
        /// </summary>
        /// <param name="sNewPath">Path to where the application is installed.</param>
        public static void SetApplicationInstallPath(string sNewPath)
        {
            sApplicationInstallPath = sNewPath;
            // WhatsNewFilePath stays null until this method runs.
            WhatsNewFilePath = Path.Combine(sApplicationInstallPath, WhatsNewFileName);
        }

        /// <summary>
        /// A null list is ignored, so it never overwrites the stored filters.
        /// </summary>
        public void XPersistFilters(List<TrackFilter> oFilters)
        {
			if (oFilters != null)
            {
                SerializerHelper.Serialize(sFilterFilePath, oFilters);
            }
        }

        /// <summary>
        /// The Legacy* members read files left in the older serialised format. When a file is
        /// missing, an empty default is returned so the caller can continue without a check.
        /// </summary>
        public List<TrackFilter> GetLegacyFilters()
        {
            if (File.Exists(sFilterFilePath))
                return SerializerHelper.Deserialize<List<TrackFilter>>(sFilterFilePath);
			else
				return new List<TrackFilter>();
        }

        public bool LegacyFiltersExists()
        {
            bool fileExists = File.Exists(sFilterFilePath);
            objLogging.Debug("Legacy filters exists [" + fileExists + "]");
            return fileExists;
        }

        public void RemoveLegacyFilters()
        {
            // File.Delete does not throw for a file that is absent. It does throw if the directory
            // is missing or the file is locked.
            File.Delete(sFilterFilePath);
        }

        public DLL_Settings GetLegacyApplicationSettings()
        {
            if (File.Exists(sSettingsFilePath))
                return SerializerHelper.Deserialize<DLL_Settings>(sSettingsFilePath);
			else
				return new DLL_Settings();
        }

        public bool LegacySettingsExists()
        {
            bool fileExists = File.Exists(sSettingsFilePath);
            objLogging.Debug("Legacy settings exists [" + fileExists + "]");
            return fileExists;
        }

        public void RemoveLegacySettings()
        {
            File.Delete(sSettingsFilePath);
        }

        public SerializableDictionary<String, DateTime> GetLegacyLastFetchTimes()
        {
            if (File.Exists(sLastFetchFilePath))
                return SerializerHelper.Deserialize<SerializableDictionary<String, DateTime>>(sLastFetchFilePath);
			else
				return new SerializableDictionary<String, DateTime>();
        }

        public bool LegacyLastFetchTimesExists()
        {
            bool fileExists = File.Exists(sLastFetchFilePath);
            objLogging.Debug("Legacy last fetch times exists [" + fileExists + "]");
            return fileExists;
        }

        public void RemoveLegacyLastFetchTimes()
        {
            File.Delete(sLastFetchFilePath);
        }

        public SerializableDictionary<string, SerializableDictionary<string, bool>> GetLegacySupressedGenres()
        {
            if (File.Exists(sSuppressedGenresFilePath))
                return SerializerHelper.Deserialize<SerializableDictionary<string, SerializableDictionary<string, bool>>>(sSuppressedGenresFilePath);
			else
				return new SerializableDictionary<string, SerializableDictionary<string, bool>>();
        }

        public bool LegacySupressedGenresExists()
        {
            bool fileExists = File.Exists(sSuppressedGenresFilePath);
            objLogging.Debug("Legacy supressed genres exists [" + fileExists + "]");
            return fileExists;
        }

        public void RemoveLegacySupressedGenres()
        {
            File.Delete(sSuppressedGenresFilePath);
        }

        /// <summary>
		/// Load previously play history from disk.
		/// </summary>
		public Dictionary<String, DLL_ListenedTrack> LoadTrackHistory()
		{
			if (File.Exists(sHistoryFilePath))
            {
                return SerializerHelper.Deserialize<Dictionary<String, DLL_ListenedTrack>>(sHistoryFilePath);
            }
			else
            {
                return new Dictionary<String, DLL_ListenedTrack>();
            }
		}

        public bool LegacyTrackHistoryExists()
        {
            bool fileExists = File.Exists(sHistoryFilePath);
            objLogging.Debug("Legacy history exists [" + fileExists + "]");
            return fileExists;
        }

        public void RemoveLegacyTrackHistory()
        {
            File.Delete(sHistoryFilePath);
        }
		
	    /// <summary>
		/// Load previously queued tracks from disk.
		/// </summary>
		public Dictionary<String, DLL_Track> LoadTrackQueue()
		{
			if (File.Exists(sQueueFilePath))
            {
                return SerializerHelper.Deserialize<Dictionary<String, DLL_Track>>(sQueueFilePath);
            }
			else
            {
                return new Dictionary<String, DLL_Track>();
            }
		}

        public bool LegacyPlaylistExists()
        {
            bool fileExists = File.Exists(sQueueFilePath);
            objLogging.Debug("Legacy playlist exists [" + fileExists + "]");
            return fileExists;
        }

        public void RemoveLegacyPlaylist()
        {
            File.Delete(sQueueFilePath);
        }

	    /// <summary>
	    /// Load previously shortlisted tracks from disk.
	    /// </summary>
	    public Dictionary<String, DLL_Track> LoadTrackShortlist()
	    {
	        if (File.Exists(sShortlistFilePath))
	        {
	            return SerializerHelper.Deserialize<Dictionary<String, DLL_Track>>(sShortlistFilePath);
	        }
	        else
	        {
	            return new Dictionary<String, DLL_Track>();
	        }
	    }

        public bool LegacyShortlistExists()
        {
            bool fileExists = File.Exists(sShortlistFilePath);
            objLogging.Debug("Legacy shortlist exists [" + fileExists + "]");
            return fileExists;
        }

        public void RemoveLegacyShortlist()
        {
            File.Delete(sShortlistFilePath);
        }

        /// <summary>
        /// Loads a legacy track list from any given path. A missing file gives an empty dictionary.
        /// </summary>
        public Dictionary<string, DLL_Track> LoadLegacyTrackList(string sStoragePath)
		{
			if (File.Exists(sStoragePath))
            {
                return SerializerHelper.Deserialize<Dictionary<string, DLL_Track>>(sStoragePath);
            }
			else
            {
                return new Dictionary<string, DLL_Track>();
            }
		}

	    public static List<DropDownOption> GetBatchPreloadChooserOptions()
	    {
	        List<DropDownOption> oOptions = new List<DropDownOption>();

	        // These are the batch sizes offered for preloading, as strings. Each value is used for
	        // both the option's value and its label, so "0" appears as a normal choice.
	        var sOptions = new List<string>
	        {
	            "0",
	            "100",
	            "200",
	            "500",
	            "1000",
	            "2000",
	            "5000"
	        };

            foreach (var sOption in sOptions)
            {
                oOptions.Add(new DropDownOption() {Value = sOption, Name = sOption});
            }

	        return oOptions;
	    }
    }
}
