using System;
using System.Collections.Generic;
using APICommon.Common;
using Core.AutoSync;

namespace Core
{
    public partial class TrackListManager
    {
        /// <summary>
        /// Adds a track that is not on the list yet, in memory and in storage. False when a
        /// matching track is already there.
        /// </summary>
        public bool AddTrackToList(DLL_Track trackToAdd)
        {
            if (IsTrackInList(trackToAdd))
            {
                return false;
            }

            _trackList.Add(trackToAdd);
            _trackListIndex.AddTrackToIndex(trackToAdd);
            _dataAccessManager.AddTrackToList(trackToAdd, _listType);
            return true;
        }

        /// <summary>
        /// New tracks are added to the list; a track already on it takes the genres, prices and
        /// sources of the pushed one and counts as updated. Both sets are stored, and recorded for
        /// AutoSync when asked.
        /// </summary>
        public PushTracksToListResult PushTracksToList(List<DLL_Track> tracksToPush, bool recordForAutoSync)
        {
            var result = new PushTracksToListResult { TracksAdded = new List<DLL_Track>(), TracksUpdated = new List<DLL_Track>() };

            foreach (var track in tracksToPush)
            {
                var extantTrack = GetTrackListItemThatMatches(track);
                if (extantTrack == null)
                {
                    _trackList.Add(track);
                    _trackListIndex.AddTrackToIndex(track);
                    result.TracksAdded.Add(track);
                }
                else
                {
                    Utils.AddGenresToTrack(extantTrack, track.Genres);
                    foreach (var price in track.Prices)
                    {
                        extantTrack.AddPrice(price);
                    }
                    foreach (var source in track.Sources)
                    {
                        extantTrack.AddSource(source.Source, source.URL);
                    }

                    if (!result.TracksUpdated.Contains(extantTrack) && !result.TracksAdded.Contains(extantTrack))
                    {
                        result.TracksUpdated.Add(extantTrack);
                    }
                }
            }

            _dataAccessManager.AddTracksToList(result.TracksAdded, _listType);
            if (result.TracksUpdated.Count > 0)
            {
                _dataAccessManager.UpdateTracksInList(result.TracksUpdated, _listType);
            }

            if (recordForAutoSync)
            {
                if (result.TracksAdded.Count > 0)
                {
                    AutoSyncManager.RecordTracksAddedToList(result.TracksAdded, _listType);
                }
                if (result.TracksUpdated.Count > 0)
                {
                    AutoSyncManager.RecordTracksUpdatedInList(result.TracksUpdated, _listType);
                }
            }

            return result;
        }

        /// <summary>
        /// Moves the cursor on and plays the next track. With fast listen, tracks already listened
        /// are passed over; skipSameLabel/skipSameArtist pass over tracks by the label/artist just
        /// played and skipMixesOfSameTrack other mixes of it. A track that did not complete is not
        /// marked listened.
        /// </summary>
        public bool PlayNextTrack(bool fastListen, bool skipSameLabel, bool skipSameArtist, bool skipMixesOfSameTrack, bool dontStream, bool currentTrackCompletedOk)
        {
            _dontStream = dontStream;
            if (!currentTrackCompletedOk)
            {
                _lastListenedTrack = null;
            }

            var currentTrack = GetPlayingTrack();
            _lastPlayedTrack = currentTrack;
            _trackListRedrawBuffer.Add(_trackListCursor);

            var nextPosition = _trackListCursor + 1;
            while (nextPosition <= _trackList.Count && ShouldPassOver(GetTrackAtPosition(nextPosition), currentTrack, fastListen, skipSameLabel, skipSameArtist, skipMixesOfSameTrack))
            {
                DecrementTrackSkipBufferCount();
                nextPosition++;
            }

            _trackListCursor = nextPosition;
            return PlayFromCursor(dontStream);
        }

        private static bool ShouldPassOver(DLL_Track candidate, DLL_Track currentTrack, bool fastListen, bool skipSameLabel, bool skipSameArtist, bool skipMixesOfSameTrack)
        {
            if (fastListen && candidate.Listened)
            {
                return true;
            }

            if (currentTrack == null)
            {
                return false;
            }

            return (skipSameArtist && SameText(candidate.Artist, currentTrack.Artist))
                   || (skipSameLabel && SameText(candidate.PublishingLabel, currentTrack.PublishingLabel))
                   || (skipMixesOfSameTrack && SameText(candidate.Artist, currentTrack.Artist)
                       && SameText(StringHelper.RemoveMixFromTrackName(candidate.Title).Trim(), StringHelper.RemoveMixFromTrackName(currentTrack.Title).Trim()));
        }

        private static bool SameText(string first, string second)
        {
            return !string.IsNullOrEmpty(first) && first.Equals(second, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Starts the track's preview: the preloaded file when there is one, otherwise the remote
        /// preview (resolved, with a session key, or scraped just in time as its source needs).
        /// With dontStream a track that is not preloaded is preloaded first, and not played if that
        /// fails. A played playlist track is marked listened when the next one starts.
        /// </summary>
        public bool PlayTrack(DLL_Track trackToPlay, bool dontStream)
        {
            try
            {
                if (!trackToPlay.IsPreloaded())
                {
                    if (dontStream)
                    {
                        if (!PreloadTrack(trackToPlay) || !trackToPlay.IsPreloaded())
                        {
                            LogWriter.Warn("Not streaming and failed preloading [" + DebugLogDumpSummaryTrackData(trackToPlay) + "]");
                            return false;
                        }
                    }
                    else if (_datasourceManager.TrackPreviewUrlNeedsResolving(trackToPlay))
                    {
                        _datasourceManager.ResolveExtendedTrackData(trackToPlay);
                    }
                }

                var mediaUrl = trackToPlay.GetPreviewURL();
                if (!trackToPlay.IsPreloaded() && !string.IsNullOrEmpty(mediaUrl))
                {
                    if (_datasourceManager.TrackPreviewUrlNeedsSession(trackToPlay))
                    {
                        mediaUrl = DatasourceManager.GetSessionPreviewUrl(mediaUrl);
                    }

                    var previewDatasource = _datasourceManager.GetDatasourceFromPreviewURL(mediaUrl, trackToPlay.Sources);
                    if (previewDatasource?.Configuration != null && previewDatasource.Configuration.TimeSensitivePreviews)
                    {
                        previewDatasource.ActivePreviewTrack = trackToPlay;
                        mediaUrl = previewDatasource.GetValueFromConfiguredPath(mediaUrl, previewDatasource.Configuration.HtmlScrapeConfig.PreviewUrl.DelayedScrape, "DelayedPreviewUrlScrape");
                    }
                }

                if (string.IsNullOrEmpty(mediaUrl))
                {
                    mediaUrl = ApplicationLogic.EmptyMediaURL;
                }

                LogWriter.Debug("Playing [" + DebugLogDumpSummaryTrackData(trackToPlay) + "] from [" + mediaUrl + "]");
                _mediaPlayer.SetMediaUrl(mediaUrl);
                _mediaPlayer.Play();

                _lastListenedTrack = _trackHistoryManager != null ? trackToPlay : null;
                _trackListRedrawBuffer.Add(GetCursorPositionOfTrack(trackToPlay));
                RaiseNewTrackStartedPlayingEvent();
                return true;
            }
            catch (Exception e)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed playing [" + DebugLogDumpSummaryTrackData(trackToPlay) + "]", false));
                return false;
            }
        }
    }
}
