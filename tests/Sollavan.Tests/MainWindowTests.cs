using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Sollavan;
using Xunit;

namespace Sollavan.Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// Builds the main window as Program.Main does, on a fresh data folder (under Mono the
        /// application data folder follows XDG_DATA_HOME), so ApplicationLogic's setup runs inside.
        /// </summary>
        [Fact]
        public void MainWindowStartsWithItsTabsAndAnEmptyPlaylist()
        {
            string dataHome = Path.Combine(Path.GetTempPath(), "sollavan-test-" + Guid.NewGuid().ToString("N"));
            string previousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            try
            {
                using (MainGUI gui = new MainGUI(false))
                {
                    TabControl tabs = (TabControl)gui.Controls.Find("TrackListTabs", true).Single();
                    ListView playlist = (ListView)gui.Controls.Find("PlaylistTrackList", true).Single();

                    Assert.Equal(new[] { "PlaylistTab", "ShortlistTab" }, tabs.TabPages.Cast<TabPage>().Select(tab => tab.Name));
                    Assert.StartsWith("Playlist (0/0)", tabs.TabPages["PlaylistTab"].Text);
                    Assert.Equal("Shortlist (0)", tabs.TabPages["ShortlistTab"].Text);
                    Assert.Empty(playlist.Items);
                    Assert.True(File.Exists(Path.Combine(dataHome, "ZENRIVEXSollavan", "sollavan.s3db")));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", previousDataHome);
            }
        }
    }
}
