using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using APICommon;
using APICommon.Login;
using Xunit;

namespace Sollavan.Tests
{
    /// <summary>
    /// The stand-in server (stubs/Server) on a free local port, with the program pointed at it as the
    /// StandInRoot setting does. Started once for the test run; what it prints is kept.
    /// </summary>
    public static class StandIn
    {
        private static readonly Lazy<StubServer.Server> Instance = new Lazy<StubServer.Server>(() =>
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new StubServer.Server(port, Console);
            server.Start();
            ApiUtils.SetStandInRoot(server.Root);
            return server;
        });

        public static readonly StringWriter Console = new StringWriter();

        public static StubServer.Server Server
        {
            get { return Instance.Value; }
        }
    }

    [Collection("Core")]
    public class ServerStandInTests
    {
        public ServerStandInTests(CoreFixture fixture)
        {
            Assert.NotNull(StandIn.Server);
        }

        [Fact]
        public void EmailLoginCodeLogsInOnlyWhenRight()
        {
            var installation = ApiUtils.GenerateUniqueApplicationInstanceId();
            Assert.Equal(GenerateLoginCodeFromEmailResponse.New, SollavanApiLoginManager.GenerateLoginCodeFromEmail("dj@listener.example", installation));
            var code = Regex.Matches(StandIn.Console.ToString(), @"dj@listener\.example: your temporary Sollavan login code is (\d+)").Cast<Match>().Last().Groups[1].Value;

            Assert.Equal(-1, SollavanApiLoginManager.LoginWithEmailAndTempLoginCode("dj@listener.example", code == "123456" ? "654321" : "123456", installation, -1).ProfileID);
            Assert.False(SollavanApiLoginManager.IsLoggedIn);

            var login = SollavanApiLoginManager.LoginWithEmailAndTempLoginCode("dj@listener.example", code, installation, -1);
            Assert.True(login.ProfileID > 0);
            Assert.True(SollavanApiLoginManager.IsLoggedIn);
            Assert.False(SollavanApiLoginManager.IsPremium);
            Assert.Equal(GenerateLoginCodeFromEmailResponse.ExistingDifferentEmail, SollavanApiLoginManager.GenerateLoginCodeFromEmail("other@listener.example", installation));
        }

        [Fact]
        public void PopularTracksComeInPagesOfFifty()
        {
            var installation = ApiUtils.GenerateUniqueApplicationInstanceId();
            var first = ApiUtils.GetPopularTracks(new System.Collections.Generic.List<string>(), 0, installation);
            var second = ApiUtils.GetPopularTracks(new System.Collections.Generic.List<string>(), 50, installation);

            Assert.Equal(StandIn.Server.Catalogue.Tracks.Count, first.TotalTracks);
            Assert.Equal(50, first.Tracks.Count);
            Assert.Equal(first.TotalTracks - 50, second.Tracks.Count);
            var titles = first.Tracks.Concat(second.Tracks).Select(t => t.Artist + " - " + t.Title).ToList();
            Assert.Equal(StandIn.Server.Catalogue.Tracks.Select(t => t.Artist + " - " + t.FullTitle).OrderBy(t => t), titles.OrderBy(t => t));
            Assert.All(first.Tracks, t => Assert.NotEmpty(t.Prices));
        }
    }
}
