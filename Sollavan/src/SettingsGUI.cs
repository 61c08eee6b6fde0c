/*
 * Fills the dialog's controls from the settings ApplicationLogic returns, and on OK writes the
 * control values back into that settings object and saves it through the controller. Before
 * overwriting each group it compares old and new values, and the result goes into the public
 * ...Changed flags. The music format is matched by the option list's values and saved by a
 * different call when it changes. SetUpDownValue keeps stored numbers inside each control's range.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using APICommon.Common;
using Core;
using Core.Analytics;
using CurrencyManager = Core.CurrencyManager;
using Screen = Core.Analytics.Screen;

namespace Sollavan
{
  /// <summary>
  /// Edits the general settings and saves them through ApplicationLogic. The ...Changed flags tell
  /// the opener which groups changed, so it can apply them after the dialog closes.
  /// </summary>
  public partial class SettingsGUI : Form
  {
    private readonly ApplicationLogic _applicationController;
    /// <summary>
    /// The format item selected when the dialog opened, or null if no option matched. OkButtonClick
    /// compares it to the current selection to tell whether the format changed.
    /// </summary>
    private readonly object _initialMusicFormat;

    /// <summary>
    /// These flags are set only in OkButtonClick, so closing with Cancel leaves every one false.
    /// </summary>
    public bool PlayerSettingsChanged { get; private set; }
    public bool FastPreviewSettingsChanged { get; private set; }
    public bool MusicFormatSettingsChanged { get; private set; }
    public bool InternationalSettingsChanged { get; private set; }

    public SettingsGUI(ApplicationLogic applicationController)
    {
      _applicationController = applicationController;
      InitializeComponent();
      DLL_Settings settings = _applicationController.GetApplicationSettings();

      SetUpDownValue(PlayerSkipPercentUpDown, settings.iPlayerSkipPercent);
      SkipSameArtistCheckBox.Checked = settings.bMediaPlayerSkipTracksBySameArtist;
      SkipMixesCheckBox.Checked = settings.bMediaPlayerSkipMixesOfSameTrack;
      DontStreamCheckBox.Checked = settings.DontStreamPlayback;
      WarnOnStreamingCheckBox.Checked = settings.bWarnOnStreamingPlayback;
      ShowPlaybackErrorsCheckBox.Checked = settings.bShowMessageOnPlaybackErrors;

      SetUpDownValue(FastPreviewSecondsUpDown, settings.iFastPreviewSeconds);
      SetUpDownValue(FastPreviewSkipPercentUpDown, settings.iFastPreviewSkipPercent);

      foreach (KeyValuePair<string, string> option in _applicationController.GetRecordingQualityOptions())
      {
        MusicFormatComboBox.Items.Add(option);
        // As in SetPreferredMusicFormat, every format but "lossy" is lossless.
        if (!option.Value.Equals("lossy") == settings.bPreferredFormatIsLossless)
        {
          MusicFormatComboBox.SelectedItem = option;
        }
      }
      _initialMusicFormat = MusicFormatComboBox.SelectedItem;

      CountryComboBox.Items.AddRange(CurrencyManager.GetCountryCodeChooserOptions().ToArray());
      GUIHelper.SelectAppropriateComboBoxOption(CountryComboBox, settings.GeoLocationCountryCode);
      CurrencyComboBox.Items.AddRange(CurrencyManager.GetCurrencyCodeChooserOptions().ToArray());
      GUIHelper.SelectAppropriateComboBoxOption(CurrencyComboBox, settings.CurrencyCode);

      DeleteOriginalCheckBox.Checked = settings.DeleteOriginalFileAfterConversion;
      RemoveFromShortlistCheckBox.Checked = settings.RemoveFileFromShortlistAfterTagging;
      MoveFileLocationTextBox.Text = settings.MoveFileLocationAfterTagging;
    }

    /// <summary>
    /// A stored value outside the control's range is shown at the nearest end of it.
    /// </summary>
    private static void SetUpDownValue(NumericUpDown upDown, int value)
    {
      // Assigning a Value outside Minimum..Maximum throws, so the value is clamped first. With a
      // range of 0..100, 150 becomes 100 and -5 becomes 0.
      upDown.Value = Math.Max(upDown.Minimum, Math.Min(upDown.Maximum, value));
    }

    private void OkButtonClick(object sender, EventArgs e)
    {
      DLL_Settings settings = _applicationController.GetApplicationSettings();

      int playerSkipPercent = (int)PlayerSkipPercentUpDown.Value;
      // Each flag is computed from the stored values before the assignments below overwrite them.
      // Assigning first would always leave the flag false.
      PlayerSettingsChanged = settings.iPlayerSkipPercent != playerSkipPercent
        || settings.bMediaPlayerSkipTracksBySameArtist != SkipSameArtistCheckBox.Checked
        || settings.bMediaPlayerSkipMixesOfSameTrack != SkipMixesCheckBox.Checked
        || settings.DontStreamPlayback != DontStreamCheckBox.Checked
        || settings.bWarnOnStreamingPlayback != WarnOnStreamingCheckBox.Checked
        || settings.bShowMessageOnPlaybackErrors != ShowPlaybackErrorsCheckBox.Checked;
      settings.iPlayerSkipPercent = playerSkipPercent;
      settings.bMediaPlayerSkipTracksBySameArtist = SkipSameArtistCheckBox.Checked;
      settings.bMediaPlayerSkipMixesOfSameTrack = SkipMixesCheckBox.Checked;
      settings.DontStreamPlayback = DontStreamCheckBox.Checked;
      settings.bWarnOnStreamingPlayback = WarnOnStreamingCheckBox.Checked;
      settings.bShowMessageOnPlaybackErrors = ShowPlaybackErrorsCheckBox.Checked;

      int fastPreviewSeconds = (int)FastPreviewSecondsUpDown.Value;
      int fastPreviewSkipPercent = (int)FastPreviewSkipPercentUpDown.Value;
      // Either changed number sets the flag. With 30 seconds stored and 30 shown but the skip
      // percent moved from 10 to 20, the flag is true.
      FastPreviewSettingsChanged = settings.iFastPreviewSeconds != fastPreviewSeconds
        || settings.iFastPreviewSkipPercent != fastPreviewSkipPercent;
      settings.iFastPreviewSeconds = fastPreviewSeconds;
      settings.iFastPreviewSkipPercent = fastPreviewSkipPercent;

      // Nothing is selected only when a stored code is missing from the lists; it is kept then.
      string countryCode = CountryComboBox.SelectedItem != null ? ((DropDownOption)CountryComboBox.SelectedItem).Value : settings.GeoLocationCountryCode;
      string currencyCode = CurrencyComboBox.SelectedItem != null ? ((DropDownOption)CurrencyComboBox.SelectedItem).Value : settings.CurrencyCode;
      InternationalSettingsChanged = countryCode != settings.GeoLocationCountryCode || currencyCode != settings.CurrencyCode;
      settings.GeoLocationCountryCode = countryCode;
      settings.CurrencyCode = currencyCode;

      // These three settings raise no change flag; they are stored as they are. The path is
      // trimmed, so a path of only spaces is saved as an empty string.
      settings.DeleteOriginalFileAfterConversion = DeleteOriginalCheckBox.Checked;
      settings.RemoveFileFromShortlistAfterTagging = RemoveFromShortlistCheckBox.Checked;
      settings.MoveFileLocationAfterTagging = MoveFileLocationTextBox.Text.Trim();

      // The current item is compared with the item at opening, not with the stored setting.
      // Picking another format and then the first one again counts as no change.
      MusicFormatSettingsChanged = !Equals(MusicFormatComboBox.SelectedItem, _initialMusicFormat);
      if (MusicFormatSettingsChanged)
      {
        // This saves all the settings, the ones set above included.
        _applicationController.SetPreferredMusicFormat(((KeyValuePair<string, string>)MusicFormatComboBox.SelectedItem).Value);
      }
      else
      {
        _applicationController.SaveApplicationSettings();
      }
      // Close is called after the save, and the opener reads the flags once the dialog is gone.
      Close();
    }

    private void BrowseMoveLocationButtonClick(object sender, EventArgs e)
    {
      // The browser starts at the path already typed. If the user cancels, the text box keeps its
      // value.
      MoveFileFolderDialog.SelectedPath = MoveFileLocationTextBox.Text;
      if (MoveFileFolderDialog.ShowDialog() == DialogResult.OK)
      {
        MoveFileLocationTextBox.Text = MoveFileFolderDialog.SelectedPath;
      }
    }

    private void CancelSettingsButtonClick(object sender, EventArgs e)
    {
      Close();
    }

    private void SettingsGUIActivated(object sender, EventArgs e)
    {
      // Activated fires each time the dialog regains focus, so the screen view is reported again
      // every time.
      AppClient.ViewScreen(Screen.GeneralSettings);
    }
  }
}
