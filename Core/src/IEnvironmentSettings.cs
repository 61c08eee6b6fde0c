/*
 * Platform settings the core reads: identifier, update URLs and paths, storage directories, sync
 * transfer methods, list and search size caps, a disk space floor, a Get Latest day range,
 * auto-sync batch, expiry and poll limits, and database and content-rights switches.
 */
using System.Collections.Generic;
using Core.SyncLogic;

namespace Core
{
    /// <summary>
    /// Every member is get-only, so callers can read these values through this interface but never
    /// change them.
    /// </summary>
    public interface IEnvironmentSettings
    {
        string PlatformIdentifier { get; }
        string LatestVersionUrl { get; }
        string LatestPackageUrl { get; }
        string TempAppUpdateFilePath { get; }
        string CoverArtDirectory { get; }
        string PreloadDirectory { get; }
        List<LockedAppSetting> LockedAppSettings { get; }
        string ApplicationDataPath { get; }
        string ApplicationInstallPath { get; }
        string ApplicationReportPath { get; }
        string SynchPackageTempLocation { get; }
        List<SyncTransferMethod> SyncTransferMethods { get; }
        int MaxTracklistItems { get; }
        int MaxSearchResults { get; }
        int MinDiskSpaceAllowedInMB { get; }
        int ExchangeRateStaleThesholdDays { get; }
        int MaxGetLatestDays { get; }
        int MinGetLatestDays { get; }
        int AutoSyncSendHistoryBatchAmount { get; }
        int AutoSyncMaxTracksInBatchAmount { get; }
        int AutoSyncActionExpiryDays { get; }
        int AutoSyncPollIntervalSeconds { get; }
        int AutoSyncPollMaxActionsPerBatch { get; }
        bool ConcurrentDatabaseCalls { get; }
        List<string> LegacyCleanupPaths { get; }
        bool OverrideOfflineContentRightsRestriction { get; }
    }
}
