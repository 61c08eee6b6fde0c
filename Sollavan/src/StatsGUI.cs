using System;
using System.Windows.Forms;
using Core;
using Core.Analytics;
using Screen = Core.Analytics.Screen;

namespace Sollavan
{
  /// <summary>
  /// Shows the statistics StatsHelper keeps: the listening history, the last AutoSync and when
  /// each source and genre was last fetched, most recent first.
  /// </summary>
  public partial class StatsGUI : Form
  {
    public StatsGUI()
    {
      InitializeComponent();

      ListeningHistoryStatData history = StatsHelper.GetListenHistoryData();
      ListenedCountValue.Text = history.ListeningTrackCount.ToString();
      OldestListenedValue.Text = DescribeDate(history.OldestTrack);
      MostRecentListenedValue.Text = DescribeDate(history.MostRecentTrack);
      LastAutoSyncValue.Text = DescribeDate(StatsHelper.GetLastAutoSyncTime());

      foreach (LastFetchTimeStatData lastFetch in StatsHelper.GetLastFetchTimesData())
      {
        LastFetchListView.Items.Add(new ListViewItem(new[] {
          lastFetch.FriendlyKey, lastFetch.LastFetchDate.ToString("g"), StatsHelper.GetFriendlyAgeString(lastFetch.LastFetchDate) }));
      }
    }

    private static string DescribeDate(DateTime date)
    {
      // DateTime.MinValue is what StatsHelper and the settings hold before anything happened.
      if (date == DateTime.MinValue) return "Never";
      return date.ToString("g") + " (" + StatsHelper.GetFriendlyAgeString(date) + " ago)";
    }

    private void OkButtonClick(object sender, EventArgs e)
    {
      Close();
    }

    private void StatsGUIActivated(object sender, EventArgs e)
    {
      AppClient.ViewScreen(Screen.Statistics);
    }
  }
}
