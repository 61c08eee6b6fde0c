using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Core;
using Xunit;

namespace Sollavan.Tests
{
    /// <summary>
    /// A copy of the shipped iso.s3db for the tests that touch Core's static state
    /// (CurrencyManager, ContentFetcher's proxy, the data store connection). Requests go to a
    /// closed local port, so a datasource that follows a link fails at once instead of reaching a
    /// store.
    /// </summary>
    public class CoreFixture : IDisposable
    {
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "sollavan-tests-" + Guid.NewGuid().ToString("N"));
        public CoreFixture()
        {
            Directory.CreateDirectory(Folder);
            ContentFetcher.SetProxy(new WebProxy("http://127.0.0.1:9"));
            // As in the program, the data store is up before the currency data is used.
            NewDataAccessManager();
            var isoCopy = Path.Combine(Folder, "iso.s3db");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "iso.s3db"), isoCopy);
            var currencyDatabase = new DatabaseManager(isoCopy, "CurrencyTests");
            // The main window's tests run the program in the tests' own folder, where it keeps the rates it fetches
            // in the shipped copy.
            currencyDatabase.PrepareStatement("ClearRates", "delete from ExchangeRates");
            currencyDatabase.ExecutePreparedNonQuery("ClearRates", new Dictionary<string, object>());
            currencyDatabase.PrepareStatement("AddRate", "insert into ExchangeRates (SourceCode, TargetCode, Rate, LastRefreshed) values (@SourceCode, @TargetCode, @Rate, @LastRefreshed)");
            currencyDatabase.ExecutePreparedNonQuery("AddRate", new Dictionary<string, object>
            {
                { "SourceCode", "GBP" }, { "TargetCode", "EUR" }, { "Rate", 1.25 }, { "LastRefreshed", DatabaseManager.DateTimeToStringForDB(DateTime.Now) }
            });
            CurrencyManager.Setup(currencyDatabase);
        }

        /// <summary>
        /// A data store on a new file. DatabaseManager shares one connection per manager name, so
        /// the one left open by an earlier test is closed first.
        /// </summary>
        public DataAccessManager NewDataAccessManager()
        {
            var path = Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".s3db");
            var shared = new DatabaseManager(path, "DataAccessManager");
            if (shared.DatabaseConnection != null)
            {
                shared.Cleanup();
            }
            return new DataAccessManager(path);
        }

        public string WriteFile(string name, string content)
        {
            var path = Path.Combine(Folder, name);
            File.WriteAllText(path, content);
            return path;
        }

        public void Dispose()
        {
            ContentFetcher.SetProxy(null);
        }
    }

    /// <summary>
    /// A fresh data folder (XDG_DATA_HOME) that is also the working folder, with its own copy of iso.s3db:
    /// CurrencyManager names its copy relative to the working folder (its paths are fixed before ApplicationLogic sets
    /// them), so the rates a test fetches stay in the test's folder.
    /// </summary>
    public class JobFolder : IDisposable
    {
        private readonly string _previousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly string _previousFolder = Directory.GetCurrentDirectory();
        public string Folder { get; }

        public JobFolder(string name)
        {
            Folder = Path.Combine(Path.GetTempPath(), "sollavan-" + name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "iso.s3db"), Path.Combine(Folder, "iso.s3db"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
            Directory.SetCurrentDirectory(Folder);
        }

        public void Dispose()
        {
            var currencyDatabase = new DatabaseManager(Path.Combine(Folder, "iso.s3db"), "CurrencyManager");
            if (currencyDatabase.DatabaseConnection != null) currencyDatabase.Cleanup();
            Directory.SetCurrentDirectory(_previousFolder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _previousDataHome);
            ContentFetcher.SetProxy(new WebProxy("http://127.0.0.1:9"));
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("Core", DisableParallelization = true)]
    public class CoreCollection : ICollectionFixture<CoreFixture>
    {
    }
}
