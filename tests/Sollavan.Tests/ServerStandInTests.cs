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
    /// The stand-in server (stubs/Server) on a free local port for one test class, with the program pointed at
    /// it as the StandInRoot setting does; what it prints is kept.
    /// </summary>
    public class StandInFixture : IDisposable
    {
        public StringWriter Console { get; } = new StringWriter();
        public StubServer.Server Server { get; }

        public StandInFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new StubServer.Server(port, Console);
            Server.Start();
            ApiUtils.SetStandInRoot(Server.Root);
        }

        public void Dispose()
        {
            ApiUtils.SetStandInRoot(null);
            Server.Stop();
        }
    }

    [Collection("Core")]
    public class ServerStandInTests : IClassFixture<StandInFixture>
    {
        private readonly StandInFixture _standIn;

        public ServerStandInTests(CoreFixture core, StandInFixture standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public void EmailLoginCodeLogsInOnlyWhenRight()
        {
            var installation = ApiUtils.GenerateUniqueApplicationInstanceId();
            Assert.Equal(GenerateLoginCodeFromEmailResponse.New, SollavanApiLoginManager.GenerateLoginCodeFromEmail("dj@listener.example", installation));
            var code = Regex.Matches(_standIn.Console.ToString(), @"dj@listener\.example: your temporary Sollavan login code is (\d+)").Cast<Match>().Last().Groups[1].Value;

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

            Assert.Equal(_standIn.Server.Catalogue.Tracks.Count, first.TotalTracks);
            Assert.Equal(50, first.Tracks.Count);
            Assert.Equal(first.TotalTracks - 50, second.Tracks.Count);
            var titles = first.Tracks.Concat(second.Tracks).Select(t => t.Artist + " - " + t.Title).ToList();
            Assert.Equal(_standIn.Server.Catalogue.Tracks.Select(t => t.Artist + " - " + t.FullTitle).OrderBy(t => t), titles.OrderBy(t => t));
            Assert.All(first.Tracks, t => Assert.NotEmpty(t.Prices));
        }
    }
}
