/*
 * Moves application data between installations through a package folder. CreatePackage copies the
 * chosen data types from the running application's data store into a package database, a flat
 * Preload folder of preview files and a Manifest.xml, all under one staging directory.
 * ExtractPackage unpacks an archive into that same directory, reads the manifest back into a
 * SynchPackage and checks storage version and disk space. ImportPackage applies a list of import
 * actions from the package database to the live application, reading from the RootFolder of the
 * SynchPackage it is given; for packages from either method, that is the staging directory.
 * Progress leaves through two events, with percentages rescaled by a shared JobProgressHelper that
 * each phase reconfigures, and each phase polls BackgroundJobManager.StopIsPending and throws
 * SyncException to cancel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using APICommon.Common;
using ICSharpCode.SharpZipLib.Zip;
using log4net;

namespace Core.SyncLogic {
    /// <summary>
    /// The staging directory, _jobProgressHelper and _newTracks are per-instance state used by all
    /// three public methods, so overlapping calls on one instance would share them.
    /// </summary>
    internal class PackageImportExportManager {
        // Delegates
        public delegate void SynchManagerMessageEventHandler(string message);

        /// <summary>
        /// When this class raises the event, percentComplete has already been passed through
        /// _jobProgressHelper.GetTotalProgressComplete and is the overall figure, not a phase-local
        /// one.
        /// </summary>
        public delegate void SynchManagerProgressEventHandler(string message, int percentComplete);

        /// <summary>
        /// Names the staging subfolder, the package database file (SollavanExport.s3db) and the
        /// manifest's root element. The XPath queries in ExtractPackage spell this name literally,
        /// so they must change with it.
        /// </summary>
        public const string PackageName = "SollavanExport";

        public const string ArchiveExtension = ".ths";
        /// <summary>
        /// Sits at the root of the staging directory. CreatePackage writes it and ExtractPackage
        /// reads it back from the same relative location.
        /// </summary>
        public const string ManifestFilename = "Manifest.xml";

        private static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Written into each manifest and compared with Version.Equals on extraction, so a package
        /// is accepted only on an exact match. Version(1,0) does not equal a Version parsed from
        /// "1.0.0", because the build part is -1 on one side and 0 on the other.
        /// </summary>
        public static Version CurrentStorageVersion = new Version(1, 0);

        private readonly ApplicationLogic _sollavanApp;
        /// <summary>
        /// Reconfigured with SetupFlags before each phase. Every progress value this class raises,
        /// whether from its own UpdateProgress calls or relayed from a data access or track list
        /// manager, goes through GetTotalProgressComplete on this helper.
        /// </summary>
        private readonly JobProgressHelper _jobProgressHelper = new JobProgressHelper();
        /// <summary>
        /// Target folder for imported preview files. When it is null or empty, ImportPreload copies
        /// nothing and ExtractPackage leaves the host disk-space term out of its check.
        /// </summary>
        private readonly string _preloadDirectory;

        private readonly string _tempPackageRootDirectory;
        /// <summary>
        /// Filled by TracksLoadedToTrackList while a package track list loads. ImportPackage
        /// assigns a fresh list right before each LoadTrackList call and reads it right after, so
        /// it only holds the tracks from that call.
        /// </summary>
        private List<DLL_Track> _newTracks;

        public PackageImportExportManager(ApplicationLogic sollavanApp, string packageTempLocation,
            string preloadDirectory) {
            _sollavanApp = sollavanApp;
            // Export staging and import extraction share this folder:
            // <packageTempLocation>/SollavanExport.
            _tempPackageRootDirectory = Path.Combine(packageTempLocation, PackageName);
            _preloadDirectory = preloadDirectory;
        }

        // Events
        public event SynchManagerProgressEventHandler SynchProgressUpdate;

        public event SynchManagerMessageEventHandler SynchMessageUpdate;

        /// <summary>
        /// Without a progress subscriber nothing is computed. Otherwise the phase-local percentage
        /// is translated by the helper's current SetupFlags configuration before it is raised.
        /// </summary>
        private void UpdateProgress(string message, int percentageComplete) {
            if (SynchProgressUpdate != null) {
                int totalComplete = _jobProgressHelper.GetTotalProgressComplete(percentageComplete);
                SynchProgressUpdate.Invoke(message, totalComplete);
            }
        }

        /// <summary>
        /// Creates a package file with the specified content
        /// </summary>
        /// <param name="synchDataTypes">Data to be included in the package file</param>
        /// <returns></returns>
        public SynchPackage CreatePackage(List<SyncDataType> synchDataTypes) {
            // The export starts with a 0–100 helper configuration. Later phases call SetupFlags
            // again before a data access manager starts reporting through
            // DataAccessManagerProgressUpdate.
            _jobProgressHelper.SetupFlags(0, 100);
            // Create new temp staging directory that package is created in
            try {
                // The recursive delete means the new package starts from an empty folder. Anything
                // left by an earlier export or extraction in the shared staging directory is
                // removed.
                if (Directory.Exists(_tempPackageRootDirectory)) {
                    Directory.Delete(_tempPackageRootDirectory, true);
                }
                Directory.CreateDirectory(_tempPackageRootDirectory);
            } catch (Exception ex) {
                LogWriter.Error(
                    ErrorHandler.ExtractExceptionInfo(ex, "Failed creating temp package root [" +
                                                          _tempPackageRootDirectory +
                                                          "]"));
                // A staging folder that cannot be prepared aborts the export with the original
                // exception after it has been logged.
                throw;
            }
            LogWriter.Debug("Created temp package root [" + _tempPackageRootDirectory + "]");

            // Cancellation is checked between phases and inside the per-track loops. Once the
            // package database is open, most of these checks close it before throwing.
            if (BackgroundJobManager.StopIsPending()) {
                throw new SyncException("Synch cancelled");
            }

            // Create preload folder inside temp staging directory
            DataAccessManager dataAccessManager = new DataAccessManager(Path.Combine(_tempPackageRootDirectory,
                PackageName + ".s3db"));
            // We are creating the package so make sure we respond to progress and progress messages from the DAM

            dataAccessManager.ProgressMessage += SynchDataAccessManagerProgressMessage;
            // These subscriptions route the package database's own progress reports through this
            // manager's events during the export.
            dataAccessManager.ProgressUpdate += DataAccessManagerProgressUpdate;

            string preloadPackageDirectory = Path.Combine(_tempPackageRootDirectory, "Preload");
            // Only create preload folder if we are including preload content in the package
            if (synchDataTypes.Contains(SyncDataType.Preload)) {
                // The Preload folder is created only when a track list is included as well. With
                // Preload alone, no preview files are ever copied, because copying only happens
                // inside the playlist and shortlist branches.
                if (synchDataTypes.Contains(SyncDataType.Playlist) || synchDataTypes.Contains(SyncDataType.Shortlist)) {
                    try {
                        Directory.CreateDirectory(preloadPackageDirectory);
                    } catch (Exception ex) {
                        dataAccessManager.Close();
                        LogWriter.Error(
                            ErrorHandler.ExtractExceptionInfo(
                                ex, "Failed creating preload root [" + preloadPackageDirectory + "]"));
                        throw;
                    }
                    LogWriter.Debug("Created preload root [" + preloadPackageDirectory + "]");
                }
            }

            if (BackgroundJobManager.StopIsPending()) {
                dataAccessManager.Close();
                throw new SyncException("Synch cancelled");
            }

            // Packing playlist content
            try {
                if (synchDataTypes.Contains(SyncDataType.Playlist)) {
                    // While the tracks are written, the helper is set to (0, 40). Progress relayed
                    // from AddTracksToList is translated with that setting.
                    _jobProgressHelper.SetupFlags(0, 40);
                    List<DLL_Track> tracks = _sollavanApp.GetPlaylistArray();
                    LogWriter.Debug("Synching [" + tracks.Count + "] playlist tracks");
                    bool tracksSaved = dataAccessManager.AddTracksToList(tracks, TrackListType.Playlist);

                    // Before the fixed 40 is reported, the helper goes back to the 0–100 setting
                    // that the other UpdateProgress calls in this method use.
                    if (tracksSaved) {
                        _jobProgressHelper.SetupFlags(0, 100);
                        UpdateProgress(null, 40);
                        if (synchDataTypes.Contains(SyncDataType.Preload)) {
                            LogWriter.Debug("Synching preload data");
                            int previewsSynced = 0;
                            foreach (DLL_Track track in tracks) {
                                if (BackgroundJobManager.StopIsPending()) {
                                    dataAccessManager.Close();
                                    throw new SyncException("Synch cancelled");
                                }

                                // The counter only advances when a message subscriber exists, so
                                // the text reads, for example, "Playlist preload: 3 of 10" for the
                                // third of ten tracks.
                                if (SynchMessageUpdate != null) {
                                    previewsSynced++;
                                    SynchMessageUpdate.Invoke(
                                        "Playlist preload: " + previewsSynced + " of " +
                                        tracks.Count);
                                }

                                if (track.IsPreloaded()) {
                                    // Previews go into one flat Preload folder keyed only by file
                                    // name, and CopyTo is told to overwrite. Two tracks whose
                                    // previews share a file name therefore leave a single file.
                                    FileInfo sourceFile = new FileInfo(track.PreloadedPreviewURL);
                                    if (File.Exists(sourceFile.FullName)) {
                                        string destinationFilename =
                                            Path.Combine(preloadPackageDirectory, sourceFile.Name);
                                        // A preview that fails to copy is logged and skipped, and
                                        // the rest of the export continues. A missing source file
                                        // is skipped silently by the File.Exists test above.
                                        try {
                                            sourceFile.CopyTo(destinationFilename, true);
                                        } catch (Exception exception) {
                                            LogWriter.Error(
                                                ErrorHandler.ExtractExceptionInfo(
                                                    exception, "Failed copying Preload preview file [" +
                                                               destinationFilename +
                                                               "]"));
                                        }
                                    }
                                }
                            }
                        }
                    } else {
                        // AddTracksToList reports failure through its return value rather than an
                        // exception, so it is turned into a SyncException here.
                        LogWriter.Error("Failed copying playlist data, see DataAccess or Database Manager logs for more info");
                        dataAccessManager.Close();
                        throw new SyncException("Failed copying playlist data, see DataAccess or Database Manager logs for more info");
                    }
                }
            } catch (Exception ex) {
                // This catch also receives the cancellation and failure SyncExceptions thrown
                // inside the try, so they are logged as playlist copy failures before they
                // propagate.
                dataAccessManager.Close();
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, "Failed copying playlist data"));
                throw;
            }

            UpdateProgress(null, 50);
            if (BackgroundJobManager.StopIsPending()) {
                dataAccessManager.Close();
                throw new SyncException("Synch cancelled");
            }
            // Packing shortlist content
            if (synchDataTypes.Contains(SyncDataType.Shortlist)) {
                // Shortlist tracks are written with the helper set to (50, 10). Then it returns to
                // 0–100 before the fixed 60 is reported.
                _jobProgressHelper.SetupFlags(50, 10);
                List<DLL_Track> tracks = _sollavanApp.GetShortlistArray();
                LogWriter.Debug("Synching [" + tracks.Count + "] shortlist tracks");
                bool tracksSaved = dataAccessManager.AddTracksToList(tracks, TrackListType.Shortlist);
                if (tracksSaved) {
                    if (BackgroundJobManager.StopIsPending()) {
                        dataAccessManager.Close();
                        throw new SyncException("Synch cancelled");
                    }
                    _jobProgressHelper.SetupFlags(0, 100);
                    UpdateProgress(null, 60);
                    if (synchDataTypes.Contains(SyncDataType.Preload)) {
                        LogWriter.Debug("Synching preload data");
                        int previewsSynced = 0;
                        foreach (DLL_Track track in tracks) {

                            if (BackgroundJobManager.StopIsPending()) {
                                dataAccessManager.Close();
                                throw new SyncException("Synch cancelled");
                            }

                            if (SynchMessageUpdate != null) {
                                previewsSynced++;
                                SynchMessageUpdate.Invoke("Shortlist preload: " + previewsSynced + " of " +
                                                          tracks.Count);
                            }

                            if (track.IsPreloaded()) {
                                // Unlike the playlist loop, there is no File.Exists test here. A
                                // missing preview makes CopyTo throw, and the catch below logs it
                                // and moves on.
                                FileInfo sourceFile = new FileInfo(track.PreloadedPreviewURL);
                                string destinationFilename = Path.Combine(preloadPackageDirectory, sourceFile.Name);
                                try {
                                    sourceFile.CopyTo(destinationFilename, true);
                                } catch (Exception exception) {
                                    LogWriter.Error(
                                        ErrorHandler.ExtractExceptionInfo(
                                            exception,
                                            "Failed copying Preload preview file [" + destinationFilename + "]"));
                                }
                            }
                        }
                    }
                } else {
                    // As with the playlist, a false return from AddTracksToList ends the export
                    // with a SyncException.
                    LogWriter.Error("Failed copying shortlist data, see DataAccess or Database Manager logs for more info");
                    throw new SyncException("Failed copying shortlist data, see DataAccess or Database Manager logs for more info");
                }
            }

            UpdateProgress(null, 70);
            if (BackgroundJobManager.StopIsPending()) {
                dataAccessManager.Close();
                throw new SyncException("Synch cancelled");
            }
            // Packing history content
            int historySynched = 0;
            if (synchDataTypes.Contains(SyncDataType.History)) {
                // History is read from the application's live data access manager, not from the
                // package database. This manager's handlers are attached to it so that its
                // progress reports appear in this export's events.
                _jobProgressHelper.SetupFlags(70, 20);
                DataAccessManager sollaVanDataAccessManager = _sollavanApp.GetDataAccessManager();
                sollaVanDataAccessManager.ProgressMessage += SynchDataAccessManagerProgressMessage;
                sollaVanDataAccessManager.ProgressUpdate += DataAccessManagerProgressUpdate;
                List<TrackHistoryItem> historyItems =
                    _sollavanApp.GetDataAccessManager().GetItemsFromHistory();
                // The count is kept so it can be recorded as HistorySize on the package and in the
                // manifest.
                historySynched = historyItems.Count;
                LogWriter.Debug("Synching [" + historySynched + "] tracks in history");
                if (BackgroundJobManager.StopIsPending()) {
                    dataAccessManager.Close();
                    throw new SyncException("Synch cancelled");
                }
                // A failed history write ends the export by returning null rather than throwing,
                // so callers must handle a null package.
                if (!dataAccessManager.AddHistoryItemsToHistory(historyItems)) {
                    dataAccessManager.Close();
                    return null;
                }
            }
            UpdateProgress(null, 90);
            // Synching filters
            if (synchDataTypes.Contains(SyncDataType.Filters)) {
                // Filters are copied as loaded, with no merge against anything already in the new
                // package database.
                LogWriter.Debug("Synching filters");
                List<TrackFilter> filters = _sollavanApp.GetDataAccessManager().LoadFilters();
                dataAccessManager.SaveFilters(filters);
            }

            UpdateProgress(null, 95);
            // Write settings data
            if (synchDataTypes.Contains(SyncDataType.Settings)) {
                // Settings cover four stores: application settings, suppressed genres, datasource
                // settings and the datasource manager's last fetch times. Each is loaded from the
                // live application and saved into the package database.
                LogWriter.Debug("Synching settings");
                DLL_Settings appSettings = _sollavanApp.GetDataAccessManager().LoadApplicationSettings();
                dataAccessManager.SaveApplicationSettings(appSettings);

                SerializableDictionary<string, SerializableDictionary<string, bool>> supressedGenres =
                    _sollavanApp.GetDataAccessManager().LoadSupressedGenres();
                dataAccessManager.SaveSupressedGenres(supressedGenres);

                SerializableDictionary<string, SerializableDictionary<string, bool>> datasourceSettings =
                    _sollavanApp.GetDataAccessManager().LoadDatasourceSettings();
                dataAccessManager.SaveDatasourceSettings(datasourceSettings);

                SerializableDictionary<string, DateTime> lastFetchTimes =
                    _sollavanApp.GetDatasourceManager().GetLastFetchTimes();
                dataAccessManager.SaveLastFetchTimes(lastFetchTimes);
            }
            
            if (BackgroundJobManager.StopIsPending()) {
                dataAccessManager.Close();
                throw new SyncException("Synch cancelled");
            }

            if (SynchMessageUpdate != null) {
                SynchMessageUpdate.Invoke("Creating package object..");
            }
            // Instantiate the package
            SynchPackage synchPackage = new SynchPackage(_tempPackageRootDirectory,
                CurrentStorageVersion, Assembly.GetExecutingAssembly().GetName().Version, DateTime.Now,
                synchDataTypes);

            if (synchDataTypes.Contains(SyncDataType.Playlist)) {
                // The playlist and shortlist sizes are read again from the application here,
                // rather than reusing the counts from the copy phases.
                synchPackage.PlaylistSize = _sollavanApp.GetPlaylistArray().Count;
            }
            if (synchDataTypes.Contains(SyncDataType.Shortlist)) {
                synchPackage.ShortlistSize = _sollavanApp.GetShortlistArray().Count;
            }
            if (synchDataTypes.Contains(SyncDataType.History)) {
                synchPackage.HistorySize = historySynched;
            }
            if (synchDataTypes.Contains(SyncDataType.Preload)) {
                // The recorded size is the byte total of the Preload folder converted to megabytes
                // and rounded to two decimals; for example, 3.14159 becomes 3.14.
                synchPackage.DiskSizeMb =
                    Math.Round(Utils.ConvertBytesToMegabytes(Utils.CalculateFolderSize(preloadPackageDirectory)), 2);
            }


            if (BackgroundJobManager.StopIsPending()) {
                dataAccessManager.Close();
                throw new SyncException("Synch cancelled");
            }
            // Create manifest
            string manifestPath = Path.Combine(_tempPackageRootDirectory, ManifestFilename);
            // The manifest has a root element named after PackageName with storageVersion,
            // applicationVersion and creationDate attributes, followed by a Contents element
            // holding one DataType child per enum name.
            XmlDocument manifest = new XmlDocument();
            XmlElement rootElem =
                (XmlElement)manifest.AppendChild(manifest.CreateElement(PackageName));
            rootElem.SetAttribute("storageVersion", synchPackage.StorageVersion.ToString());
            rootElem.SetAttribute("applicationVersion", synchPackage.ApplicationVersion.ToString());
            rootElem.SetAttribute("creationDate", synchPackage.CreationTimestamp);
            // Includes DataTypes
            XmlNode contentsNode = rootElem.AppendChild(manifest.CreateElement("Contents"));
            // Each DataType's text is the enum member name. ExtractPackage turns it back with
            // Utils.EnumFromString, so renaming enum members breaks reading older packages.
            foreach (SyncDataType dataType in synchPackage.Contents) {
                XmlElement datatypeElem = (XmlElement)contentsNode.AppendChild(manifest.CreateElement("DataType"));
                datatypeElem.InnerText = dataType.ToString();
            }
            if (BackgroundJobManager.StopIsPending()) {
                dataAccessManager.Close();
                throw new SyncException("Synch cancelled");
            }
            if (synchDataTypes.Contains(SyncDataType.Preload)) {
                XmlElement dataUsed = (XmlElement)rootElem.AppendChild(manifest.CreateElement("PreloadFolderSizeMB"));
                // The invariant culture keeps '.' as the decimal separator whatever the machine
                // culture. ExtractPackage reads only the root attributes and Contents, not these
                // size elements.
                dataUsed.InnerText = synchPackage.DiskSizeMb.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            if (BackgroundJobManager.StopIsPending()) {
                dataAccessManager.Close();
                throw new SyncException("Synch cancelled");
            }
            if (synchDataTypes.Contains(SyncDataType.Playlist)) {
                XmlElement dataUsed = (XmlElement)rootElem.AppendChild(manifest.CreateElement("PlaylistSize"));
                dataUsed.InnerText = synchPackage.PlaylistSize.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            if (synchDataTypes.Contains(SyncDataType.Shortlist)) {
                XmlElement dataUsed = (XmlElement)rootElem.AppendChild(manifest.CreateElement("ShortlistSize"));
                dataUsed.InnerText = synchPackage.ShortlistSize.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            if (synchDataTypes.Contains(SyncDataType.History)) {
                XmlElement dataUsed = (XmlElement)rootElem.AppendChild(manifest.CreateElement("HistorySize"));
                dataUsed.InnerText = synchPackage.HistorySize.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            try {
                // A manifest that cannot be saved closes the package database and aborts the
                // export with the original exception.
                manifest.Save(manifestPath);
            } catch (Exception exception) {
                dataAccessManager.Close();
                LogWriter.Error(
                    ErrorHandler.ExtractExceptionInfo(
                        exception, "Failed writing manifest XML [" + manifestPath + "]"));
                throw;
            }

            if (BackgroundJobManager.StopIsPending()) {
                dataAccessManager.Close();
                throw new SyncException("Synch cancelled");
            }

            // The package database is closed before the package is returned, and only then is 100
            // percent reported.
            dataAccessManager.Close();
            UpdateProgress(null, 100);
            return synchPackage;
        }

        /// <summary>
        /// Relays data access manager messages unchanged. The sender argument is ignored.
        /// </summary>
        private void SynchDataAccessManagerProgressMessage(DataAccessManager l, string message) {
            if (SynchMessageUpdate != null) {
                SynchMessageUpdate.Invoke(message);
            }
        }

        /// <summary>
        /// Relays data access manager progress after translating it through the helper's current
        /// SetupFlags configuration.
        /// </summary>
        private void DataAccessManagerProgressUpdate(DataAccessManager l, string message, int percentComplete) {
            if (SynchProgressUpdate != null) {
                SynchProgressUpdate.Invoke(message, _jobProgressHelper.GetTotalProgressComplete(percentComplete));
            }
        }

        /// <summary>
        /// Same translation as DataAccessManagerProgressUpdate, for the playlist and shortlist
        /// managers. ImportPackage attaches this handler and detaches it in its finally block.
        /// </summary>
        private void TrackListManagerProgressUpdate(TrackListManager l, string message, int percentComplete) {
            if (SynchProgressUpdate != null) {
                SynchProgressUpdate.Invoke(message, _jobProgressHelper.GetTotalProgressComplete(percentComplete));
            }
        }

        /// <summary>
        /// Extracts the package archive and reads its manifest
        /// </summary>
        /// <param name="archive">The archive to be extracted</param>
        public SynchPackage ExtractPackage(SynchArchive archive) {
            string packageArchivePath = archive.Path;

            // Clear out old package directory
            try {
                // Extraction shares the staging folder with CreatePackage, so a package previously
                // built there is deleted before the archive is unpacked.
                if (Directory.Exists(_tempPackageRootDirectory)) {
                    Directory.Delete(_tempPackageRootDirectory, true);
                }
            } catch (Exception ex) {
                LogWriter.Error(
                    ErrorHandler.ExtractExceptionInfo(
                        ex, "Failed deleting old synch package [" + _tempPackageRootDirectory + "]"));
                throw;
            }

            UpdateProgress(null, 20);

            if (BackgroundJobManager.StopIsPending()) {
                throw new SyncException("Synch cancelled");
            }

            // Extract the package
            try {
                FastZip zip = new FastZip();
                // A null file filter lets FastZip extract every entry in the archive into the
                // staging directory.
                zip.ExtractZip(packageArchivePath, _tempPackageRootDirectory, null);
            } catch (Exception ex) {
                LogWriter.Error(
                    ErrorHandler.ExtractExceptionInfo(ex, "Failed extracting synch archive [" + packageArchivePath +
                                                          "]"));
                throw;
            }

            UpdateProgress(null, 50);

            // Extract preload package if it exists
            string preloadPackagePath = Path.Combine(_tempPackageRootDirectory, "Preload.zip");
            // Preview files may arrive as a nested Preload.zip. It is unpacked into the Preload
            // folder and then deleted, so only the loose files remain.
            if (File.Exists(preloadPackagePath)) {
                try {
                    FastZip zip = new FastZip();
                    zip.ExtractZip(preloadPackagePath, Path.Combine(_tempPackageRootDirectory, "Preload"), null);
                    // Delete preload archive
                    File.Delete(preloadPackagePath);
                } catch (Exception ex) {
                    LogWriter.Error(
                        ErrorHandler.ExtractExceptionInfo(ex, "Failed extracting preload archive [" + preloadPackagePath +
                                                              "]"));
                    throw;
                }
            }
            // Clean up dirty paths in the extracted package
            // Implemented because of a known problem with zipping empty folders.
            // http://www.icsharpcode.net/TechNotes/SharpZipLib/Zip/NETz006.htm
            String dirtyPath = "";
            // An error in this cleanup is logged and swallowed. dirtyPath holds the last file
            // looked at, so the log names the file that failed.
            try {
                var files = new DirectoryInfo(_tempPackageRootDirectory).GetFiles();
                var cleanPreloadFolderPath = Path.Combine(_tempPackageRootDirectory, "Preload");
                // Create preload folder in every case but when the package was just created.
                if (files.Length > 0 && !Directory.Exists(cleanPreloadFolderPath)) {
                    Directory.CreateDirectory(cleanPreloadFolderPath);
                }
                foreach (var file in files) {
                    dirtyPath = file.FullName;
                    // The match is on a literal backslash in the file name. A top-level file named
                    // "Preload\a1.mp3" is moved to Preload/a1.mp3, and files without that prefix
                    // stay where they are.
                    if (file.Name.StartsWith("Preload\\")) {
                        var fileName = file.Name.Replace("Preload\\", "");
                        file.MoveTo(Path.Combine(cleanPreloadFolderPath, fileName));
                    }
                }
            } catch (Exception exception) {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(exception,
                    "Failed cleaning dirty preview path [" + dirtyPath + "]"));
            }
            
            UpdateProgress(null, 80);

            if (BackgroundJobManager.StopIsPending()) {
                throw new SyncException("Synch cancelled");
            }

            // Delete package
            try {
                // The caller's archive is consumed here. A failure after this point leaves only
                // the extracted folder to work from.
                File.Delete(packageArchivePath);
            } catch (Exception ex) {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, "Failed deleting synch package archive [" +
                                                                      packageArchivePath + "]"));
                throw;
            }

            UpdateProgress(null, 90);

            if (BackgroundJobManager.StopIsPending()) {
                throw new SyncException("Synch cancelled");
            }

            // Ingest manifest
            string manifestPath = Path.Combine(_tempPackageRootDirectory, ManifestFilename);
            XmlDocument manifest = new XmlDocument();
            // Without a resolver, external resources such as DTDs referenced by the manifest are
            // not fetched while it loads.
            manifest.XmlResolver = null;
            // Load sits outside the try below, so a missing or malformed manifest propagates
            // without the "Failed ingesting manifest" log entry.
            manifest.Load(manifestPath);
            SynchPackage synchPackage;
            try {
                // A manifest without storageVersion gets 0.0. That never equals
                // CurrentStorageVersion, so such a package is rejected by the check below.
                Version storageVersion = new Version(0, 0);
                XmlNode storageVersionNode = manifest.SelectSingleNode("/SollavanExport/@storageVersion");
                if (storageVersionNode != null) {
                    storageVersion = new Version(storageVersionNode.InnerText);
                }
                
                if (BackgroundJobManager.StopIsPending()) {
                    throw new SyncException("Synch cancelled");
                }

                if (!storageVersion.Equals(CurrentStorageVersion)) {
                    LogWriter.Error("Storage version mismatch Package[" + storageVersion + "] Current[" +
                                    CurrentStorageVersion + "]");
                    // A version mismatch is logged and reported by returning null rather than
                    // throwing, so callers must test for null.
                    return null;
                }

                Version applicationVersion = new Version(0, 0);
                XmlNode applicationVersionNode =
                    manifest.SelectSingleNode("/SollavanExport/@applicationVersion");
                if (applicationVersionNode != null) {
                    applicationVersion = new Version(applicationVersionNode.InnerText);
                }

                // When creationDate is missing, the current time is used. DateTime.Parse reads the
                // attribute with the current culture.
                DateTime creationDate = DateTime.Now;
                XmlNode creationDateNode = manifest.SelectSingleNode("/SollavanExport/@creationDate");
                if (creationDateNode != null) {
                    creationDate = DateTime.Parse(creationDateNode.InnerText);
                }

                List<SyncDataType> includedDataTypes = new List<SyncDataType>();
                // If there are no DataType nodes, the package ends up with an empty contents list
                // rather than failing.
                XmlNodeList dataTypeNodes = manifest.SelectNodes("//SollavanExport/Contents/DataType");
                if (dataTypeNodes != null && dataTypeNodes.Count > 0) {
                    foreach (XmlNode dataTypeNode in dataTypeNodes) {
                        includedDataTypes.Add(Utils.EnumFromString<SyncDataType>(dataTypeNode.InnerText));
                    }
                }

                // DiskSizeMb is not read from the manifest here, so the disk-space sum below uses
                // whatever value SynchPackage holds after construction.
                synchPackage = new SynchPackage(_tempPackageRootDirectory,
                    storageVersion, applicationVersion, creationDate, includedDataTypes);

                if (BackgroundJobManager.StopIsPending()) {
                    throw new SyncException("Synch cancelled");
                }

                double diskSpaceRequired = 0;
                if (!string.IsNullOrEmpty(_preloadDirectory)) {
                    // Preload target folder to be preserved with host file system diskspace requirements
                    diskSpaceRequired += NetworkHelper.GetDiskSpaceFromPathInMB(_preloadDirectory);
                }
                // Preload source folder (from package) is added for refence
                diskSpaceRequired += synchPackage.DiskSizeMb;
                // The sum of the figure NetworkHelper reports for _preloadDirectory and the
                // package's DiskSizeMb must exceed the minimum. For example, if the minimum were
                // 500 and the sum were 300, the sum would be below the minimum and a SyncException
                // would be thrown. The catch below logs it as a manifest failure and rethrows it.
                if (diskSpaceRequired <= ApplicationLogic.MinDiskSpaceAllowedInMB) {
                    string message = "Diskspace threshold [" + ApplicationLogic.MinDiskSpaceAllowedInMB + "] reached Required[" + diskSpaceRequired + "]";
                    LogWriter.Error(message);
                    throw new SyncException(message);
                }
            } catch (Exception ex) {
                // This catch also logs the method's own SyncExceptions and Version parse errors
                // before rethrowing them.
                LogWriter.Error(
                    ErrorHandler.ExtractExceptionInfo(
                        ex, "Failed ingesting manifest file [" + manifestPath + "]"));
                throw;
            }

            UpdateProgress(null, 100);
            return synchPackage;
        }

        /// <summary>
        /// Handler for the package database's TracksLoadedToTracklistEvent. It appends every batch
        /// it receives, so _newTracks must be reset before each LoadTrackList call.
        /// </summary>
        private void TracksLoadedToTrackList(List<DLL_Track> tracksAdded, TrackListType list) {
            _newTracks.AddRange(tracksAdded);
        }

        /// <summary>
        /// Applies the actions in list order and returns true only after all of them complete. It
        /// returns false when writing history to the live store fails, and rethrows any exception
        /// after logging it. The finally block closes the package database and detaches the
        /// progress handlers on every exit path.
        /// </summary>
        public bool ImportPackage(SynchPackage synchPackage, List<SyncImportAction> importActions) {
            DataAccessManager packagDataAccessMananger = null;

            try {
                DataAccessManager sollaVanDataAccessManager = _sollavanApp.GetDataAccessManager();
                packagDataAccessMananger = new DataAccessManager(Path.Combine(synchPackage.RootFolder, PackageName + ".s3db"));
                // Tracks from LoadTrackList reach this method only through this event, which fills
                // _newTracks.
                packagDataAccessMananger.TracksLoadedToTracklistEvent += TracksLoadedToTrackList;

                // Progress from the live playlist and shortlist managers during import is relayed
                // through this manager's event until the finally block detaches it.
                _sollavanApp.GetPlaylistManager().ProgressUpdate +=
                    TrackListManagerProgressUpdate;
                _sollavanApp.GetShortlistManager().ProgressUpdate +=
                    TrackListManagerProgressUpdate;

                if (BackgroundJobManager.StopIsPending()) {
                    packagDataAccessMananger.Close();
                    throw new SyncException("Synch cancelled");
                }

                int synchManagerProgress = 0;
                // Each action is tested against every data type. An action whose type has no block
                // below, such as Preload, still uses up a progress share. Preload instead acts
                // through SynchDataTypeInImportActions, inside the playlist and shortlist blocks.
                foreach (SyncImportAction importAction in importActions) {

                    if (BackgroundJobManager.StopIsPending()) {
                        packagDataAccessMananger.Close();
                        throw new SyncException("Synch cancelled");
                    }

                    #region Update playlist
                    if (importAction.DataType.Equals(SyncDataType.Playlist)) {

                        UpdateProgress("Importing Playlist..", synchManagerProgress);
                        // Each action's band starts at the running total and is sized 100 divided
                        // by the action count. With four actions, the playlist action might run
                        // with (25, 50).
                        _jobProgressHelper.SetupFlags(synchManagerProgress,
                            synchManagerProgress + (100 / importActions.Count));

                        // Overwrite clears the current playlist. Its preview files are deleted
                        // first, but only when the import also includes Preload, because the
                        // package previews will replace them.
                        if (importAction.WriteAction.Equals(SynchWriteAction.Overwrite)) {
                            // Remove all files used in playlist
                            if (SynchDataTypeInImportActions(SyncDataType.Preload, importActions)) {
                                foreach (DLL_Track track in _sollavanApp.GetPlaylistArray()) {
                                    if (BackgroundJobManager.StopIsPending()) {
                                        throw new SyncException("Synch cancelled");
                                    }
                                    if (track.IsPreloaded() && File.Exists(track.PreloadedPreviewURL)) {
                                        try {
                                            File.Delete(track.PreloadedPreviewURL);
                                        } catch (Exception exception) {
                                            LogWriter.Error(
                                                ErrorHandler.ExtractExceptionInfo(
                                                    exception,
                                                    "Failed removing playlist preload [" + track.PreloadedPreviewURL +
                                                    "]"));
                                        }
                                    }
                                }
                            }

                            // After this call the imported tracks form the whole playlist. Under
                            // any other write action, they are added to the tracks already
                            // present.
                            _sollavanApp.ClearPlaylist(false, false);
                        }
                        if (BackgroundJobManager.StopIsPending()) {
                            packagDataAccessMananger.Close();
                            throw new SyncException("Synch cancelled");
                        }
                        // Reset right before loading so the event handler collects only this
                        // list's tracks.
                        _newTracks = new List<DLL_Track>();
                        // When LoadTrackList returns false, nothing is added and the action still
                        // counts as done, with no error raised.
                        if (packagDataAccessMananger.LoadTrackList(TrackListType.Playlist, null, null)) {
                            if (BackgroundJobManager.StopIsPending()) {
                                packagDataAccessMananger.Close();
                                throw new SyncException("Synch cancelled");
                            }
                            // Update preview URLs
                            if (SynchDataTypeInImportActions(SyncDataType.Preload, importActions)) {
                                // ImportPreload rewrites each track's PreloadedPreviewURL to its
                                // copy under _preloadDirectory before the tracks reach the
                                // playlist.
                                foreach (DLL_Track track in _newTracks) {
                                    ImportPreload(synchPackage, track);
                                }
                            }

                            {
                                // Override if playlist already exists
                                List<DLL_Track> tracksAdded =
                                    _sollavanApp.AddOrUpdateTracksToPlaylist(_newTracks, false).TracksAdded;
                                // Only the tracks that AddOrUpdateTracksToPlaylist reports as
                                // newly added are announced, not the ones it updated.
                                _sollavanApp.RaiseTracksAddedToPlaylistEvent(tracksAdded);
                            }
                        }
                    }
                    #endregion

                    #region Update shortlist
                    if (importAction.DataType.Equals(SyncDataType.Shortlist)) {

                        UpdateProgress("Importing Shortlist..", synchManagerProgress);
                        _jobProgressHelper.SetupFlags(synchManagerProgress,
                            synchManagerProgress + (100 / importActions.Count));

                        // Mirrors the playlist overwrite: previews are removed only when Preload
                        // is imported too, and then the shortlist is cleared.
                        if (importAction.WriteAction.Equals(SynchWriteAction.Overwrite)) {
                            // Remove all files used in shortlist
                            if (SynchDataTypeInImportActions(SyncDataType.Preload, importActions)) {
                                foreach (DLL_Track track in _sollavanApp.GetShortlistArray()) {
                                    if (BackgroundJobManager.StopIsPending()) {
                                        packagDataAccessMananger.Close();
                                        throw new SyncException("Synch cancelled");
                                    }
                                    if (track.IsPreloaded() && File.Exists(track.PreloadedPreviewURL)) {
                                        try {
                                            File.Delete(track.PreloadedPreviewURL);
                                        } catch (Exception exception) {
                                                LogWriter.Error(
                                                    ErrorHandler.ExtractExceptionInfo(exception, "Failed removing shortlist preload [" + track.PreloadedPreviewURL + "]"));    
                                        }
                                        
                                    }
                                }
                            }

                            _sollavanApp.ClearShortlist(false);
                        }

                        if (BackgroundJobManager.StopIsPending()) {
                            packagDataAccessMananger.Close();
                            throw new SyncException("Synch cancelled");
                        }

                        _newTracks = new List<DLL_Track>();
                        if (packagDataAccessMananger.LoadTrackList(TrackListType.Shortlist, null, null)) {
                            // Shortlist tracks reach the application one at a time through
                            // LikePlaylistTrack, each after its preview has been imported.
                            foreach (DLL_Track track in _newTracks) {
                                if (BackgroundJobManager.StopIsPending()) {
                                    packagDataAccessMananger.Close();
                                    throw new SyncException("Synch cancelled");
                                }
                                if (SynchDataTypeInImportActions(SyncDataType.Preload, importActions)) {
                                    ImportPreload(synchPackage, track);
                                }
                                _sollavanApp.LikePlaylistTrack(track, false);
                            }
                        }
                    }
                    #endregion

                    #region Update history
                    if (importAction.DataType.Equals(SyncDataType.History)) {

                        UpdateProgress("Importing History..", synchManagerProgress);
                        _jobProgressHelper.SetupFlags(synchManagerProgress,
                            synchManagerProgress + (100 / importActions.Count));

                        if (importAction.WriteAction.Equals(SynchWriteAction.Overwrite)) {
                            // With Overwrite, CleanUpTrackHistory on the live store runs with the
                            // current time before the package history is added.
                            sollaVanDataAccessManager.CleanUpTrackHistory(DateTime.Now);
                        }

                        if (BackgroundJobManager.StopIsPending()) {
                            packagDataAccessMananger.Close();
                            throw new SyncException("Synch cancelled");
                        }

                        // This subscription is added each time a History action runs, so package
                        // database progress during the history read is relayed.
                        packagDataAccessMananger.ProgressUpdate += DataAccessManagerProgressUpdate;

                        List<TrackHistoryItem> synchedHistoryItems = packagDataAccessMananger.GetItemsFromHistory();

                        if (BackgroundJobManager.StopIsPending()) {
                            packagDataAccessMananger.Close();
                            throw new SyncException("Synch cancelled");
                        }

                        int historySynched = synchedHistoryItems.Count;
                        LogWriter.Debug("Synching [" + historySynched + "] tracks in history");
                        // A failed write stops the whole import with false. Actions later in the
                        // list are not applied.
                        if (!sollaVanDataAccessManager.AddHistoryItemsToHistory(synchedHistoryItems)) {
                            packagDataAccessMananger.Close();
                            return false;
                        }
                    }
                    #endregion

                    #region Import filter
                    // Write filters data
                    if (importAction.DataType.Equals(SyncDataType.Filters)) {

                        UpdateProgress("Importing History..", synchManagerProgress);
                        if (BackgroundJobManager.StopIsPending()) {
                            packagDataAccessMananger.Close();
                            throw new SyncException("Synch cancelled");
                        }

                        List<TrackFilter> synchedFilters = packagDataAccessMananger.LoadFilters();
                        // Overwrite replaces the filter set with the package's filters. Otherwise
                        // only filters that FilterExists does not find are added. Both paths
                        // persist the result.
                        if (importAction.WriteAction.Equals(SynchWriteAction.Overwrite)) {
                            _sollavanApp.SetFilters(synchedFilters);
                            _sollavanApp.PersistFilters();
                        } else {
                            FilterManager filterManager = _sollavanApp.GetFilterManager();
                            foreach (TrackFilter synchedFilter in synchedFilters) {
                                if (!filterManager.FilterExists(synchedFilter)) {
                                    filterManager.AddFilter(synchedFilter, false);
                                }
                            }
                            _sollavanApp.PersistFilters();
                        }
                    }
                    #endregion

                    #region Update Settings
                    // Write settings data.. overwrite existing ones
                    if (importAction.DataType.Equals(SyncDataType.Settings)) {

                        UpdateProgress("Importing Settings..", synchManagerProgress);

                        if (BackgroundJobManager.StopIsPending()) {
                            packagDataAccessMananger.Close();
                            throw new SyncException("Synch cancelled");
                        }

                        // Only the listed playback, preview, sort and warning fields are copied
                        // from the package settings. Every other field of the current settings
                        // keeps its local value before the save.
                        DLL_Settings synchedApplicationSettings = packagDataAccessMananger.LoadApplicationSettings();
                        DLL_Settings applicationSettings = sollaVanDataAccessManager.LoadApplicationSettings();

                        applicationSettings.bMediaPlayerSkipTracksBySameArtist =
                            synchedApplicationSettings.bMediaPlayerSkipTracksBySameArtist;
                        applicationSettings.bMediaPlayerSkipMixesOfSameTrack =
                            synchedApplicationSettings.bMediaPlayerSkipMixesOfSameTrack;
                        applicationSettings.DontStreamPlayback = synchedApplicationSettings.DontStreamPlayback;
                        applicationSettings.iFastPreviewSeconds = synchedApplicationSettings.iFastPreviewSeconds;
                        applicationSettings.iFastPreviewSkipPercent = synchedApplicationSettings.iFastPreviewSkipPercent;
                        applicationSettings.iPlayerSkipPercent = synchedApplicationSettings.iPlayerSkipPercent;
                        applicationSettings.sSortKey = synchedApplicationSettings.sSortKey;
                        applicationSettings.sSortOrder = synchedApplicationSettings.sSortOrder;
                        applicationSettings.bWarnOnStreamingPlayback =
                            synchedApplicationSettings.bWarnOnStreamingPlayback;
                        applicationSettings.bShowMessageOnPlaybackErrors =
                            synchedApplicationSettings.bShowMessageOnPlaybackErrors;
                        applicationSettings.bPreferredFormatIsLossless =
                            synchedApplicationSettings.bPreferredFormatIsLossless;
                        applicationSettings.bAutoPreloadAfterGetLatest =
                            synchedApplicationSettings.bAutoPreloadAfterGetLatest;

                        sollaVanDataAccessManager.SaveApplicationSettings(applicationSettings);
                        // After each save, the matching reload brings the application's in-memory
                        // state in line with the data just written.
                        _sollavanApp.ReloadApplicationSettings();

                        SerializableDictionary<string, SerializableDictionary<string, bool>> supressedGenres =
                            packagDataAccessMananger.LoadSupressedGenres();
                        sollaVanDataAccessManager.SaveSupressedGenres(supressedGenres);
                        _sollavanApp.ReloadSupressedGenres();

                        if (BackgroundJobManager.StopIsPending()) {
                            packagDataAccessMananger.Close();
                            throw new SyncException("Synch cancelled");
                        }

                        SerializableDictionary<string, SerializableDictionary<string, bool>> datasourceSettings =
                            packagDataAccessMananger.LoadDatasourceSettings();
                        sollaVanDataAccessManager.SaveDatasourceSettings(datasourceSettings);
                        _sollavanApp.ReloadDatasourceSettings();

                        SerializableDictionary<string, DateTime> lastFetchTimes =
                            packagDataAccessMananger.LoadLastFetchTimes();
                        sollaVanDataAccessManager.SaveLastFetchTimes(lastFetchTimes);
                        _sollavanApp.ReloadLastFetchTimes();

                    }
                    #endregion
                    // Integer division decides each share. With three actions the totals are 33,
                    // 66 and then 99, so 100 is never reported by this loop.
                    synchManagerProgress += (100 / importActions.Count);
                    UpdateProgress(null, synchManagerProgress);
                }
                // The finally block closes the package database again on every path, including the
                // early returns and throws above.
                packagDataAccessMananger.Close();
            } catch (Exception exception) {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(exception, "Import failed"));
                throw;
            } finally {
                if (packagDataAccessMananger != null) {
                    packagDataAccessMananger.Close();
                }
                // Detaching here keeps the playlist and shortlist managers from reporting through
                // this instance after the import ends.
                _sollavanApp.GetPlaylistManager().ProgressUpdate -=
                    TrackListManagerProgressUpdate;
                _sollavanApp.GetShortlistManager().ProgressUpdate -=
                    TrackListManagerProgressUpdate;
            }
            return true;
        }

        /// <summary>
        /// A linear scan that stops at the first match. The import loops call it once per action
        /// and, in the shortlist loop, once per track.
        /// </summary>
        private static bool SynchDataTypeInImportActions(SyncDataType dataType, IEnumerable<SyncImportAction> actions) {
            foreach (SyncImportAction action in actions) {
                if (action.DataType.Equals(dataType)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies one track's preview from the package's Preload folder into _preloadDirectory and
        /// points the track at the copy. If _preloadDirectory is empty, or the track has no preview
        /// path, the track is left unchanged.
        /// </summary>
        private void ImportPreload(SynchPackage synchPackage, DLL_Track track) {
            string sourcePreloadPath = Path.Combine(synchPackage.RootFolder, "Preload");
            if (!string.IsNullOrEmpty(_preloadDirectory)) {
                if (!Directory.Exists(_preloadDirectory)) {
                    // The target folder is created on first use, so an import can fill a preload
                    // directory that does not exist yet.
                    Directory.CreateDirectory(_preloadDirectory);
                }

                if (!string.IsNullOrEmpty(track.PreloadedPreviewURL)) {
                    try {
                        // Only the file name part of the recorded path is kept. A preview recorded
                        // as D:\cache\a1.mp3 is looked up as Preload\a1.mp3 under the package root
                        // and copied to a1.mp3 under _preloadDirectory.
                        string fileName = Utils.GetJustNameFromFilepath(track.PreloadedPreviewURL);
                        string sourceFilename = Path.Combine(sourcePreloadPath, fileName);
                        string destinationFilename = Path.Combine(_preloadDirectory, fileName);
                        FileInfo threeSixtyFile = new FileInfo(sourceFilename);
                        // An existing file with the same name in the preload directory is
                        // overwritten.
                        threeSixtyFile.CopyTo(destinationFilename, true);
                        track.PreloadedPreviewURL = destinationFilename;
                    } catch (Exception exception) {
                        // On failure the track keeps its old PreloadedPreviewURL and the import
                        // goes on. Only a log entry records the missing preview.
                        LogWriter.Error(
                            ErrorHandler.ExtractExceptionInfo(
                                exception,
                                "Failed importing preload [" + track.PreloadedPreviewURL +
                                "] from[" +
                                sourcePreloadPath + "] to[" + _preloadDirectory + "]"));
                    }
                }
            }
        }
    }
}
