using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace SlInstaller
{
    // One class: the tests change process-wide environment variables.
    public class SlInstallerTests
    {
        /// <summary>
        /// Captured once, so calling Setup again in the same test never adds the stubs directory to
        /// PATH twice.
        /// </summary>
        static readonly string path = Environment.GetEnvironmentVariable("PATH");
        readonly string temp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        string Setup(bool launcher)
        {
            var stubs = Path.GetFullPath(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
            // Uses the Unix separator. With launcher false, the stubs directory is left off PATH.
            Environment.SetEnvironmentVariable("PATH", launcher ? stubs + ":" + path : path);
            // xUnit creates a new instance for each test, so each test gets its own event log
            // store and LastError reads only that test's entries.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + temp + "/eventlog");
            Environment.SetEnvironmentVariable("SLLAUNCHER_APPS", temp + "/apps");
            return temp + "/apps/http___localhost_5555_ClientBin_SlApp.xap/SlApp.xap";
        }

        string LastError()
        {
            var entry = new EventLog("Application").Entries.Cast<EventLogEntry>().Last();
            Assert.Equal(EventLogEntryType.Error, entry.EntryType);
            Assert.Equal("MyApp", entry.Source);
            return entry.Message;
        }

        [Fact]
        public void InstallReplacesTheAppAndUninstallRemovesIt()
        {
            var copy = Setup(true);
            foreach (var name in new[] { "A", "B" })
            {
                File.WriteAllText(Directory.CreateDirectory(temp + "/" + name) + "/SlApp.xap", name);
                Program.Main(new[] { "install", temp + "/" + name + "//" });
            }
            Assert.Equal("B", File.ReadAllText(copy));
            Assert.True(EventLog.SourceExists("MyApp"));
            Program.Main(new[] { "uninstall" });
            Assert.False(File.Exists(copy));
        }

        [Fact]
        public void FailuresAreLoggedNotThrown()
        {
            var copy = Setup(true);
            // Install without a path must log an error rather than throw, and leave no copy.
            Program.Main(new[] { "install" });
            Assert.False(File.Exists(copy));
            LastError();

            Setup(false);
            Program.Main(new[] { "uninstall" });
            Assert.Contains("sllauncher", LastError());
        }
    }
}
