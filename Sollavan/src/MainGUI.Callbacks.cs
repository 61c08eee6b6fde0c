/*
 * Declares shared resources and types for MainGUI: three autosync status bitmaps read from the
 * project resources, a set of private delegate types, and the HotKeys and KeyModifier enums. Each
 * delegate type fixes the parameter and return shape of one GUI operation, such as adding tracks,
 * updating the progress bar or showing a message, so a method with that shape can be wrapped and
 * invoked through a delegate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using APICommon.Common;
using Core.WebDialog;
using Core;
using NAudio.CoreAudioApi;
using Exception = System.Exception;
using File = System.IO.File;
using Timer = System.Windows.Forms.Timer;

namespace Sollavan
{
    public partial class MainGUI : Form
    {
        /// <summary>
        /// Static readonly, so each resource bitmap is read once when MainGUI is first used and the
        /// same instance is shared by every MainGUI object.
        /// </summary>
        private static readonly Bitmap AutoSyncActiveImage = Properties.Resources.autosync_active;
        private static readonly Bitmap AutoSyncLocalChangesImage = Properties.Resources.autosync_local_changes;
        private static readonly Bitmap AutoSyncInProgressImage = Properties.Resources.autosync_inprogress;

        private delegate void AddTrackToShortlistGUICallback(DLL_Track trackToAdd);

        private delegate void AddTracksToPlaylistCallback(List<DLL_Track> tracksToAdd);

        private delegate void AddTracksToPlaylistGUICallback(List<DLL_Track> tracksToAdd);

        private delegate void AlignPlaylistColumnsToFitCallback();

        private delegate void AlignShortlistColumnsToFitCallback();

        private delegate void ApplicationControllerPreloadsChangedEventCallback();

        /// <summary>
        /// The only delegate here that carries an ApplicationLogic instance along with the list
        /// type.
        /// </summary>
        private delegate void ApplicationControllerTrackListClearedEventCallback(ApplicationLogic l, TrackListType type);

        private delegate void ApplicationControllerTrackUpdatedEventCallback(DLL_Track track, TrackListType list);

        private delegate void ClearPlaylistGUICallback();

        private delegate void ClearShortlistGUICallback();

        private delegate void HandleApplicationControllerPlaylistChangedEventCallback();

        private delegate void HandleAutoSyncLocalQueueChangedCallback(Int32 count);

        private delegate void HandleAutoSyncPollFinishedEventCallback();

        private delegate void HandleAutoSyncPollStartedEventCallback();

        private delegate void HandleFetchFinishedEventCallback(bool tracksWereAdded);

        /// <summary>
        /// One of only three delegate types here with a return value, so a message shown through it
        /// can hand the user's MessageResult back to the caller.
        /// </summary>
        private delegate MessageResult HandleGUIMessageCallback(string title, string message,
            MessageType messageType, MessageButtons messageButtons);

        private delegate void HandleGUINotificationMessageCallback(NotificationMessage messageType, 
            string message);

        private delegate void HandleNewTrackStartedPlayingEventCallback();

        private delegate void HandleOpenDialogEventCallback(WebDialogSpec webDialogSpec);

        private delegate void HandleOpenGetStartedWithEmailEventCallback();

        /// <summary>
        /// Default numbering runs from Next = 0 to ToggleFastListen = 5, giving the six actions
        /// distinct integer values.
        /// </summary>
        public enum HotKeys
        {
            Next,
            NextArtist,
            Previous,
            Skip,
            AddToShortlist,
            ToggleFastListen,
        }

        /// <summary>
        /// Each modifier is a separate bit, so combinations are sums: Control (2) with Shift (4)
        /// gives 6, and Alt, Control and Shift together give 7; a single modifier is tested with a
        /// bitwise AND.
        /// </summary>
        internal enum KeyModifier
        {
            None = 0,

            Alt = 1,

            Control = 2,

            Shift = 4,

            WinKey = 8
        }

        /// <summary>
        /// Returns bool so a focus check can report its answer back to the caller, as
        /// ShortlistIsFocussedCallback also does.
        /// </summary>
        private delegate bool PlaylistIsFocussedCallback();

        private delegate void RebuildGUIPlaylistCallback();

        private delegate void RebuildGUIShortlistCallback();

        private delegate void ReportMessagesToReadCallback(bool initialMessageLoad, Int32 messageCount);

        private delegate void SetJobLabelCallback(string text);

        private delegate void SetProgressBarMaximumCallback(int newValue);

        private delegate bool ShortlistIsFocussedCallback();

        private delegate void ShowCancelJobButtonCallback(bool show);

        private delegate void UpdateAccountConnectionLabelsCallback();

        private delegate void UpdateAutoSyncImageButtonStateCallback();

        private delegate void UpdateAutoSyncLocalChangesImageBoxCallback(bool areLocalChanges);

        private delegate void UpdateGUIForPlaylistTrackRemovedCallback(DLL_Track trackRemoved);

        private delegate void UpdateGUIForPlaylistTracksRemovedCallback(List<DLL_Track> tracksRemoved);

        private delegate void UpdateGUIForShortlistTrackRemovedCallback(DLL_Track trackRemoved);

        private delegate void UpdateGUIForTrackLikedCallback(DLL_Track trackLiked);

        private delegate void UpdatePlaylistGUICallback();

        private delegate void UpdatePreloadMenuItemStatusCallback();

        private delegate void UpdateProgressBarCallback(int newValue);

        private delegate void UpdateProgressBarColourCallback(JobActionResult actionResult);

        private delegate void UpdateShortlistBasedControlsCallback();

        private delegate void UpdateShortlistGUICallback();

        private delegate void UpdateTabHeadingsCallback();

        private delegate void UpdateTrackListGUIControlsCallback();

        private delegate void UpdateTracksOnPlaylistGUICallback(List<DLL_Track> tracksToUpdate);

        private delegate void UpdateTracksOnShortlistGUICallback(List<DLL_Track> tracksToUpdate);
    
    }
}
