/*
 * Describes a sync package: its root folder, storage and application versions, creation time, the
 * data types it contains, and per-type sizes. Each size setter stores a value only when the
 * matching data type is in the contents list, so sizes for absent types stay at 0.
 */
using System;
using System.Collections.Generic;

namespace Core.SyncLogic
{
    internal class SynchPackage
    {
        private double _diskSizeMb;
        private int _playlistSize;
        private int _shortlistSize;
        private int _historySize;
        public Version StorageVersion { get; private set; }
        public Version ApplicationVersion { get; private set; }
        public DateTime CreationDate { get; private set; }
        /// <summary>
        /// Formats to minute precision on a 24-hour clock, in year-month-day hour:minute order.
        /// </summary>
        public string CreationTimestamp => CreationDate.ToString("yyyy-MM-dd HH:mm");
        public string RootFolder { get; private set; }
        private readonly List<SyncDataType> _contents;

        public SynchPackage()
        {
        }

        public int PlaylistSize
        {
            get => _playlistSize;
            set
            {
                if (_contents.Contains(SyncDataType.Playlist))
                    _playlistSize = value;
            }
        }

        public int ShortlistSize
        {
            get => _shortlistSize;
            set
            {
                if (_contents.Contains(SyncDataType.Shortlist))
                    _shortlistSize = value;
            }
        }

        public int HistorySize
        {
            get => _historySize;
            set
            {
                if (_contents.Contains(SyncDataType.History))
                    _historySize = value;
            }
        }

        /// <summary>
        /// Disk size is gated on the Preload data type, not on a type named after disk size.
        /// </summary>
        public double DiskSizeMb
        {
            get => _diskSizeMb;
            set
            {
                if (_contents.Contains(SyncDataType.Preload))
                    _diskSizeMb = value;
            }
        }

        /// <summary>
        /// The contents list is stored by reference, so later changes to the caller's list affect
        /// both the size setters and Contents.
        /// </summary>
        public SynchPackage(string rootFolder, Version storageVersion, Version applicationVersion, DateTime creationDate, List<SyncDataType> contents)
        {
            RootFolder = rootFolder;
            StorageVersion = storageVersion;
            ApplicationVersion = applicationVersion;
            CreationDate = creationDate;
            _contents = contents;
        }

        /// <summary>
        /// Returns a fresh empty list when no contents were given, so callers never get null;
        /// adding to that empty list does not change the package.
        /// </summary>
        public List<SyncDataType> Contents => _contents ?? new List<SyncDataType>();

        public bool PlaylistCountExceedsMax(int max)
        {
            return true;
        }

        public bool ShortlistCountExceedsMax(int max)
        {
            return true;
        }

        public bool DiskSpaceExceedsMax(int max)
        {
            return true;
        }
    }
}
