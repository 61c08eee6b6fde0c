/*
 * Lets the user manage followed artists and publishing labels, with one tab and list view for
 * each. The constructor fills both lists from ApplicationLogic. Add and remove go through the
 * controller first and change the list view only when that call reports success. _activeListView
 * tracks the list on the selected tab and is swapped on tab change. UpdateControls enables Add
 * only for a valid name and Remove only when an item is selected.
 */
using System;
using System.Windows.Forms;
using Core;
using Core.Analytics;
using Screen = Core.Analytics.Screen;

namespace Sollavan
{
  public partial class WhoIFollowGUI : Form
  {
    readonly private ApplicationLogic _applicationController;
    /// <summary>
    /// The list view on the selected tab; adding, removing and UpdateControls all act on it.
    /// </summary>
    private ListView _activeListView;

    public WhoIFollowGUI(ApplicationLogic applicationController)
    {
      _applicationController = applicationController;
      InitializeComponent();
      foreach (string artist in _applicationController.GetFollowedArtists())
      {
        ArtistsFollowListView.Items.Add(artist);
      }
      foreach (string label in _applicationController.GetFollowedPublishingLabels())
      {
        LabelsFollowListView.Items.Add(label);
      }
      // Must be set before UpdateControls, which reads its selected items; Artists is the first
      // tab page.
      _activeListView = ArtistsFollowListView;
      UpdateControls();
    }

    private void OkButtonClick(object sender, EventArgs e)
    {
      this.Close();
    }

    private void AddButtonClick(object sender, EventArgs e)
    {
      string followName = NameOfWhatToFollow.Text.Trim();
      if (FollowNameIsValid(followName))
      {
        bool commited = false;
        // Branches on the tab page Name set in the designer, so if a page is renamed neither case
        // matches and nothing is added.
        switch (FollowListsTabControl.TabPages[FollowListsTabControl.SelectedIndex].Name)
        {
          case "Artists":
            commited = FollowArtist(followName);
            break;
          case "Labels":
            commited = FollowLabel(followName);
            break;
        }
        if (commited)
        {
          // Clearing the text raises TextChanged, which re-runs UpdateControls for the Add button.
          _activeListView.Items.Add(followName);
          NameOfWhatToFollow.Text = string.Empty;
        }
      }
    }

    private void RemoveButtonClick(object sender, EventArgs e)
    {
      if (_activeListView.SelectedItems.Count > 0)
      {
        // MultiSelect is off, so the first selected item is the only one.
        string nameToRemove = _activeListView.SelectedItems[0].Text.Trim();
        if (!string.IsNullOrEmpty(nameToRemove) && (GUIHelper.ShowMessageAndGetResponse(
              "Remove follow", 
              "Are you sure you want to remove " + nameToRemove,
              MessageType.Question,
              MessageButtons.YesNo) == MessageResult.Yes))
        {
          bool commited = false;
          switch (FollowListsTabControl.TabPages[FollowListsTabControl.SelectedIndex].Name)
          {
            case "Artists":
              commited = UnFollowArtist(nameToRemove);
              break;
            case "Labels":
              commited = UnFollowLabel(nameToRemove);
              break;
          }
          // The item leaves the list view only after the controller call succeeds, keeping the
          // view in step with the followed names.
          if (commited) _activeListView.Items.Remove(_activeListView.SelectedItems[0]);
        }
      }
    }

    private void FollowListViewSelectedIndexChanged(object sender, EventArgs e)
    {
      UpdateControls();
    }

    private void FollowListsTabControlSelectedIndexChanged(object sender, EventArgs e)
    {
      // At this point this still refers to the previous tab's list, so its selection is cleared
      // before the switch and no stale selection shows when returning to that tab.
      _activeListView.SelectedItems.Clear();
      UpdateActiveListView();
      UpdateControls();
    }

    private void NameOfWhatToFollowTextChanged(object sender, EventArgs e)
    {
      UpdateControls();
    }

    private void NameOfWhatToFollowKeyUp(object sender, KeyEventArgs e)
    {
      // Key value 13 is Enter. AddButtonClick ignores its arguments and re-validates the trimmed
      // text, so this path works even while Add is disabled.
      if (e.KeyValue == 13)
      {
        AddButtonClick(null, null);
      }
    }

    private void UpdateControls()
    {
      // Checks the untrimmed text, whereas AddButtonClick checks the trimmed one.
      AddButton.Enabled = FollowNameIsValid(NameOfWhatToFollow.Text);
      RemoveButton.Enabled = _activeListView.SelectedItems.Count > 0;
    }

    private void UpdateActiveListView()
    {
      switch (FollowListsTabControl.TabPages[FollowListsTabControl.SelectedIndex].Name)
      {
        case "Artists":
          _activeListView = ArtistsFollowListView;
          break;
        case "Labels":
          _activeListView = LabelsFollowListView;
          break;
      }
    }

    static private bool FollowNameIsValid(string followName)
    {
      return ApplicationLogic.FollowNameIsValid(followName);
    }

    private bool FollowArtist(string artistName)
    {
      // Duplicates are refused here with a message and false, so the list view gets no second
      // copy.
      if (!_applicationController.GetFollowedArtists().Contains(artistName))
      {
        return _applicationController.FollowArtist(artistName);
      }
      GUIHelper.ShowMessage("Add follow", "You are already following that artist", MessageType.Exclamation, MessageButtons.Ok);
      return false;
    }

    private bool UnFollowArtist(string artistName)
    {
      if (_applicationController.GetFollowedArtists().Contains(artistName))
      {
        // Success is reported as soon as the name was in the followed list.
        _applicationController.UnFollowArtist(artistName);
        return true;
      }
      GUIHelper.ShowMessage("Remove follow", "You were not following that artist", MessageType.Exclamation, MessageButtons.Ok);
      return false;
    }

    private bool FollowLabel(string labelName)
    {
      if (!_applicationController.GetFollowedPublishingLabels().Contains(labelName))
      {
        return _applicationController.FollowPublishingLabel(labelName);
      }
      GUIHelper.ShowMessage("Add follow", "You are already following that label", MessageType.Exclamation, MessageButtons.Ok);
      return false;
    }

    private bool UnFollowLabel(string labelName)
    {
      if (_applicationController.GetFollowedPublishingLabels().Contains(labelName))
      {
        _applicationController.UnFollowPublishingLabel(labelName);
        return true;
      }
      GUIHelper.ShowMessage("Remove follow", "You were not following that label", MessageType.Exclamation, MessageButtons.Ok);
      return false;
    }

    private void WhoIFollowGUI_Activated(object sender, EventArgs e)
    {
      // Runs on every activation, not only on the first showing.
      AppClient.ViewScreen(Screen.WhoIFollow);
    }
  }
}
