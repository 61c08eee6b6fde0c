/*
 * Opens prefilled with the controller's last search, if there is one, and lists the sources to be
 * searched in a read-only box. Search needs at least one filled field; it then hands a new
 * SearchCriteria to SearchForTracks and closes, otherwise it shows a message and stays open.
 */
using System;
using System.Windows.Forms;
using APICommon.Common;
using Core;
using Core.Analytics;
using Screen = Core.Analytics.Screen;

namespace Sollavan
{
  /// <summary>
  /// Searches the sources set for searching for an artist, title or publishing label; the found
  /// tracks go to the Playlist through ApplicationLogic.SearchForTracks.
  /// </summary>
  public partial class SearchGUI : Form
  {
    private readonly ApplicationLogic _applicationController;

    public SearchGUI(ApplicationLogic applicationController)
    {
      _applicationController = applicationController;
      InitializeComponent();

      SearchCriteria lastSearch = _applicationController.LastSearch;
      // With no earlier search this is null and the three boxes start empty.
      if (lastSearch != null)
      {
        ArtistTextBox.Text = lastSearch.Artist;
        TitleTextBox.Text = lastSearch.Title;
        PublishingLabelTextBox.Text = lastSearch.Label;
      }
      // Labels "A" and "B" show as "A, B"; an empty list leaves the box empty.
      SearchSourcesTextBox.Text = string.Join(", ", _applicationController.GetDatasourceLabelsForSearching());
    }

    private void SearchButtonClick(object sender, EventArgs e)
    {
      // IsNullOrEmpty does not trim, so a field holding only spaces counts as filled and is passed
      // on unchanged.
      if (!string.IsNullOrEmpty(ArtistTextBox.Text) || !string.IsNullOrEmpty(TitleTextBox.Text) || !string.IsNullOrEmpty(PublishingLabelTextBox.Text))
      {
        _applicationController.SearchForTracks(new SearchCriteria(ArtistTextBox.Text, TitleTextBox.Text, PublishingLabelTextBox.Text));
        Close();
        return;
      }
      GUIHelper.ShowMessage("Search", "Please specify an artist, title or publishing label to search for", MessageType.Exclamation, MessageButtons.Ok);
    }

    private void CancelSearchButtonClick(object sender, EventArgs e)
    {
      Close();
    }

    private void SearchGUIActivated(object sender, EventArgs e)
    {
      AppClient.ViewScreen(Screen.Search);
    }
  }
}
