/*
 * Shows a track's metadata for editing, lets the user pick an audio file, and writes the edited
 * tags into that file. The constructor fills the fields from the given DLL_Track. When the form is
 * shown, it fetches cover art through the ApplicationLogic and stores the downloaded path in
 * _downloadedCoverArtPath, which the tag step later reads. Picking a file sets _doConversion from
 * the file's extension, and the Tag click uses that flag to convert a .wav file before tagging. A
 * successful tag raises the static TrackTaggedEvent with the original track and closes the form.
 */
using System;
using System.IO;
using System.Linq;
using APICommon.Common;
using Core;
using Core.Analytics;
using Sollavan.Properties;

namespace Sollavan
{
    public partial class TaggingGUI : System.Windows.Forms.Form
    {
        #region Delegates

        /// <summary>
        /// Subscribers receive the track object passed to the constructor, not the edited field
        /// values.
        /// </summary>
        public delegate void TrackTaggedHandler(DLL_Track trackTagged);

        #endregion

        private readonly DLL_Track _trackToTag;
        private readonly ApplicationLogic _applicationController;
        /// <summary>
        /// Holds the local path from the latest successful cover-art download and stays null if
        /// none succeeded; whatever it holds is passed into TrackTAGS.
        /// </summary>
        private string _downloadedCoverArtPath;
        /// <summary>
        /// Because the event is static, a handler subscribed once hears about taggings from every
        /// TaggingGUI instance.
        /// </summary>
        public static event TrackTaggedHandler TrackTaggedEvent;
        /// <summary>
        /// Set only by ChooseFileButtonClick and read only by TagButtonClick.
        /// </summary>
        private bool _doConversion;

        public TaggingGUI(DLL_Track trackToTag, ApplicationLogic applicationController)
        {
            InitializeComponent();

            _trackToTag = trackToTag;
            _applicationController = applicationController;

            Title.Text = StringHelper.Capitalise(trackToTag.Title, false);
            Artist.Text = StringHelper.Capitalise(trackToTag.Artist, false);
            Remixer.Text = StringHelper.Capitalise(trackToTag.Remixer, false);
            PublishingLabel.Text = StringHelper.Capitalise(trackToTag.PublishingLabel, false);
            // The date is shown in full, e.g. 2015-03-07, under the Release Date label, and the
            // text is passed to TrackTAGS exactly as edited.
            Year.Text = trackToTag.ReleaseDate.ToString("yyyy-MM-dd");

            Genre.Items.AddRange(trackToTag.Genres.ToArray());
            // Setting index 0 requires at least one genre, so it is only set when genres exist.
            if (Genre.Items.Count > 0)
                Genre.SelectedIndex = 0;

            // Starts disabled; FileToTagTextChanged enables it once the path text names an
            // existing file.
            TagButton.Enabled = false;
            Text = "Tagging " + trackToTag.Title;
        }

        private void TagButtonClick(object sender, EventArgs e)
        {
            string trackPathToTag = FileToTag.Text;
            TagButton.Enabled = false;
            if (_doConversion)
            {
                TagButton.Text = "Converting";
                // The converter returns the path to tag; a null result falls through to the ERROR
                // CONVERTING branch, as does a non-converted path that no longer exists.
                trackPathToTag = _applicationController.ConvertWavToAiff(trackPathToTag);
            }
            if (trackPathToTag != null && File.Exists(trackPathToTag))
            {
                TagButton.Text = "Tagging";
                // Tag values are read from the controls at click time, so the user's edits are
                // what get written; the final argument passes the setting for moving the file
                // after tagging.
                if (ApplicationLogic.TagFile(trackPathToTag,
                             new TrackTAGS(Title.Text, Artist.Text, Remixer.Text,
                                           PublishingLabel.Text, Year.Text,
                                           Genre.Text, _downloadedCoverArtPath, ""), _applicationController.GetApplicationSettings().MoveFileLocationAfterTagging))
                {
                    if (TrackTaggedEvent != null)
                        TrackTaggedEvent(_trackToTag);
                    Close();
                }
                else
                {
                    TagButton.Text = "ERROR TAGGING";
                }
            }
            else
            {
                TagButton.Text = "ERROR CONVERTING";
            }
        }

        private void CopyTitleToClipboardClick(object sender, EventArgs e)
        {
            System.Windows.Forms.Clipboard.SetText(Title.Text);
        }

        private void CopyArtistToClipboardClick(object sender, EventArgs e)
        {
            System.Windows.Forms.Clipboard.SetText(Artist.Text);
        }

        private void CopyRemixerToClipboardClick(object sender, EventArgs e)
        {
            System.Windows.Forms.Clipboard.SetText(Remixer.Text);
        }

        private void CopyLabelToClipboardClick(object sender, EventArgs e)
        {
            System.Windows.Forms.Clipboard.SetText(PublishingLabel.Text);
        }

        private void CopyYearToClipboardClick(object sender, EventArgs e)
        {
            System.Windows.Forms.Clipboard.SetText(Year.Text);
        }

        private void CopyGenreToClipboardClick(object sender, EventArgs e)
        {
            System.Windows.Forms.Clipboard.SetText(Genre.Text);
        }

        private void DownloadCoverArt(object sender, EventArgs e)
        {
            // A manual download uses whatever URL is in the CoverArt box; on failure the preview
            // is cleared but _downloadedCoverArtPath keeps any earlier path.
            string downloadResult = _applicationController.DownloadCoverArtFromURL(_trackToTag, CoverArt.Text);
            if(downloadResult != null)
            {
                _downloadedCoverArtPath = downloadResult;
                CoverArtAvatar.ImageLocation = _downloadedCoverArtPath;
            }
            else
            {
                CoverArtAvatar.ImageLocation = "";
            }
        }

        private void CancelTagButtonClick(object sender, EventArgs e)
        {
            Close();
        }

        private void ChooseFileButtonClick(object sender, EventArgs e)
        {
            TagFileDialog.ShowDialog();
            FileToTag.Text = TagFileDialog.FileName;
            // The match ignores case: "SONG.WAV" lower-cases to "song.wav" and selects conversion;
            // the doubled ampersand in the text shows as one "&" on the button.
            if (TagFileDialog.FileName.ToLower().EndsWith(".wav"))
            {
                TagButton.Text = "Convert && Tag";
                _doConversion = true;
            }
            else
            {
                TagButton.Text = "Tag";
                _doConversion = false;
            }
        }

        private void FileToTagTextChanged(object sender, EventArgs e)
        {
            // Fires for both typed and dialog-chosen paths, since ChooseFileButtonClick sets this
            // text.
            if(FileToTag.Text != null && !FileToTag.Text.Equals("") && File.Exists(FileToTag.Text))
            {
                TagButton.Enabled = true;
            }
        }

        private void TaggingGUIShown(object sender, EventArgs e)
        {
            // The cover URL is rewritten on the shared track object before the download, so
            // DownloadCoverArt and the CoverArt box both see the transformed URL.
            _trackToTag.CoverURL = Tagging.TransformCovertArtPathToLargerImage(_trackToTag.CoverURL);
            DownloadCoverArt();
        }

        private void DownloadCoverArt()
        {
            string downloadResult = _applicationController.DownloadCoverArt(_trackToTag);
            if (downloadResult != null)
            {
                // These fields are filled only on success; otherwise the CoverArt box and the
                // preview keep their earlier contents.
                CoverArt.Text = _trackToTag.CoverURL;
                CoverArtAvatar.ImageLocation = APICommon.ApiUtils.StandInUrl(_trackToTag.CoverURL);
                _downloadedCoverArtPath = downloadResult;
            }
        }

        private void TaggingGUI_Activated(object sender, EventArgs e)
        {
            // Runs on every activation, including each time focus returns to the form, so the
            // screen view is reported repeatedly.
            AppClient.ViewScreen(Screen.TagTrack);
        }
    }
}
