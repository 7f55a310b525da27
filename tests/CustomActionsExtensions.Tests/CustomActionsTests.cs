/*
 * Runs each custom action through CustomActionHost.Run, which starts from a property table holding
 * only the test's name/value pairs and returns the action's result, the final table and its logged
 * lines. The assertions check only those three outputs, so a key absent from the input and present
 * afterward was set by the action. File-based cases write their inputs into a temporary folder and
 * point WIXEXENAME, OriginalDatabase or MsiLogFileLocation into it.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WindowsInstaller;
using Xunit;

// The Windows Installer stand-in and SERVICES are process-wide
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WinInstallerCustomActions.Tests
{
    public class CustomActionsTests
    {
        /// <summary>
        /// Follows the 8-4-4-4-12 hex GUID layout, so the tests expect it to count as valid; file
        /// names carry it after _TKN.
        /// </summary>
        const string Token = "12345678-1234-1234-1234-123456789abc";
        const string ProxyJson = "{\"proxySetting\":{\"Protocol\":\"http\",\"IP\":\"192.0.2.10\",\"Port\":3128}}";
        /// <summary>
        /// The five properties a successful proxy read is expected to set; because the host's table
        /// starts with the given inputs only, any of these keys after a run was set by the action.
        /// </summary>
        static readonly string[] ProxyProperties = { "PROXYPROTOCOL", "PROXYIP", "PROXYPORT", "PROXYREQUIRED", "PROXYFILEPATH" };

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own empty folder; the
        /// file check in the log test depends on that.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory().FullName;

        /// <summary>
        /// Duplicate names throw from ToDictionary before the action runs, and the log is not
        /// printed because printLog keeps its default of false.
        /// </summary>
        static (ActionResult Result, Dictionary<string, string> Properties, List<string> Log) Run(string action, params (string Name, string Value)[] properties)
        {
            return CustomActionHost.Run(action, properties.ToDictionary(p => p.Name, p => p.Value));
        }

        [Theory]
        [InlineData("Spooler;ITSPlatform", ActionResult.Failure, "true")]
        [InlineData("Spooler", ActionResult.Success, "false")]
        public void CheckITSPlatformInstallationSilent_FailsWhenTheServiceIsInstalled(string services, ActionResult expected, string present)
        {
            // The ServiceController stub reads this variable, so it must be set before the run,
            // and it stays set for later tests in the process.
            Environment.SetEnvironmentVariable("SERVICES", services);
            var run = Run("CheckITSPlatformInstallationSilent");
            Assert.Equal(expected, run.Result);
            Assert.Equal(present, run.Properties["IS_ITSPLATFORM_PRESENT"]);
        }

        [Theory]
        [InlineData(" " + Token + " ", Token, "true")]
        [InlineData("abc", "abc", "false")]
        public void ValidateIfGUID_TrimsTheTokenAndTellsIfItIsAGuid(string token, string trimmed, string valid)
        {
            // The first case pads the token with spaces, which are expected to be trimmed before
            // the GUID check; a non-GUID still gives Success and only sets IS_VALID_TOKEN to
            // false.
            var run = Run("ValidateIfGUID", ("TOKEN", token));
            Assert.Equal(ActionResult.Success, run.Result);
            Assert.Equal(trimmed, run.Properties["TOKEN"]);
            Assert.Equal(valid, run.Properties["IS_VALID_TOKEN"]);
        }

        [Fact]
        public void SleepDuringInstall_WaitsTheGivenMinutes()
        {
            // Zero minutes keeps the test fast, and EndsWith allows any prefix before the logged
            // message.
            var run = Run("SleepDuringInstall", ("SleepTimeMinutes", "0"));
            Assert.Equal(ActionResult.Success, run.Result);
            Assert.Contains(run.Log, line => line.EndsWith("Sleeping for 0 minutes"));
        }

        [Fact]
        public void SleepDuringInstall_LogsAnUnparsableTimeAndDoesNotWait()
        {
            // An unparsable time is expected to be logged, then to fall back to zero minutes, with
            // the action still succeeding.
            var run = Run("SleepDuringInstall", ("SleepTimeMinutes", "ten"));
            Assert.Equal(ActionResult.Success, run.Result);
            Assert.Contains(run.Log, line => line.Contains("Exception while parsing time ten to integer"));
            Assert.Contains(run.Log, line => line.EndsWith("Sleeping for 0 minutes"));
        }

        [Fact]
        public void ProxyDetailsFromFile_ReadsTheFileBesideTheSetupExe()
        {
            File.WriteAllText(Path.Combine(folder, "proxy.json"), ProxyJson);
            // The test creates no Setup.exe; the relative ProxyFile name is expected to resolve
            // against its folder, and PROXYFILEPATH to give the full path.
            var run = Run("ProxyDetailsFromFile", ("ProxyFile", "proxy.json"), ("WIXEXENAME", Path.Combine(folder, "Setup.exe")));
            Assert.Equal(ActionResult.Success, run.Result);
            Assert.Equal("http", run.Properties["PROXYPROTOCOL"]);
            Assert.Equal("192.0.2.10", run.Properties["PROXYIP"]);
            Assert.Equal("3128", run.Properties["PROXYPORT"]);
            Assert.Equal("1", run.Properties["PROXYREQUIRED"]);
            Assert.Equal(Path.Combine(folder, "proxy.json"), run.Properties["PROXYFILEPATH"]);
        }

        [Fact]
        public void ProxyDetailsFromFile_FallsBackToTheFileBesideTheMsi()
        {
            var msiFolder = Directory.CreateDirectory(Path.Combine(folder, "msi")).FullName;
            File.WriteAllText(Path.Combine(msiFolder, "proxy.json"), ProxyJson);
            // The Setup.exe folder holds only the msi subfolder, so the file can be found only in
            // the folder of OriginalDatabase.
            var run = Run("ProxyDetailsFromFile", ("ProxyFile", "proxy.json"),
                ("WIXEXENAME", Path.Combine(folder, "Setup.exe")), ("OriginalDatabase", Path.Combine(msiFolder, "Agent.msi")));
            Assert.Equal("192.0.2.10", run.Properties["PROXYIP"]);
            Assert.Equal(Path.Combine(msiFolder, "proxy.json"), run.Properties["PROXYFILEPATH"]);
        }

        [Theory]
        [InlineData("{\"proxySetting\":{\"Protocol\":\"http\",\"IP\":\"192.0.2.10\"}}")]
        [InlineData("{\"proxySetting\":{\"Protocol\":\"http\",\"IP\":\"\",\"Port\":3128}}")]
        public void ProxyDetailsFromFile_SetsNothingWithoutPortOrIP(string json)
        {
            File.WriteAllText(Path.Combine(folder, "proxy.json"), json);
            var run = Run("ProxyDetailsFromFile", ("ProxyFile", "proxy.json"), ("WIXEXENAME", Path.Combine(folder, "Setup.exe")));
            Assert.Equal(ActionResult.Success, run.Result);
            // The first case lacks Port and the second has an empty IP; in both, none of the proxy
            // properties may appear.
            Assert.DoesNotContain(run.Properties.Keys, ProxyProperties.Contains);
        }

        [Fact]
        public void ProxyDetailsFromFile_SkipsWhenTheLegacyAgentIsPresent()
        {
            File.WriteAllText(Path.Combine(folder, "proxy.json"), ProxyJson);
            var run = Run("ProxyDetailsFromFile", ("RMMAGENTPRESENT", "42"), ("ProxyFile", "proxy.json"), ("WIXEXENAME", Path.Combine(folder, "Setup.exe")));
            Assert.Equal(ActionResult.Success, run.Result);
            Assert.DoesNotContain(run.Properties.Keys, ProxyProperties.Contains);
        }

        [Fact]
        public void TokenFromFilename_TakesTheTokenFromTheSetupExeName()
        {
            var run = Run("TokenFromFilename", ("WIXEXENAME", Path.Combine(folder, "AgentSetup_TKN" + Token + ".exe")));
            Assert.Equal(ActionResult.Success, run.Result);
            Assert.Equal(Token, run.Properties["TOKEN"]);
        }

        [Fact]
        public void TokenFromFilename_TakesTheTokenFromTheMsiName()
        {
            // The exe name has no _TKN part, so the token has to come from the MSI name.
            var run = Run("TokenFromFilename", ("WIXEXENAME", Path.Combine(folder, "AgentSetup.exe")),
                ("OriginalDatabase", Path.Combine(folder, "Agent_TKN" + Token + ".msi")));
            Assert.Equal(Token, run.Properties["TOKEN"]);
        }

        [Fact]
        public void TokenFromFilename_TakesTheTokenFromTheMsiLogAndLeavesNoCopy()
        {
            var log = Path.Combine(folder, "install.log");
            // Neither the exe name nor any property holds the token; only the log's PROPERTY
            // CHANGE line for OriginalDatabase does.
            File.WriteAllLines(log, new[] { "Action start", "PROPERTY CHANGE: OriginalDatabase = C:\\Temp\\Agent_TKN" + Token + ".msi" });
            var run = Run("TokenFromFilename", ("WIXEXENAME", Path.Combine(folder, "AgentSetup.exe")), ("MsiLogFileLocation", log));
            Assert.Equal(Token, run.Properties["TOKEN"]);
            // Afterward the folder must hold just the original log, so any copy the action makes
            // to read it must be gone.
            Assert.Equal(new[] { log }, Directory.GetFiles(folder));
        }

        [Fact]
        public void TokenFromFilename_EmptiesTheTokenWhenTheLegacyAgentIsPresent()
        {
            var run = Run("TokenFromFilename", ("RMMAGENTPRESENT", "42"), ("TOKEN", Token),
                ("WIXEXENAME", Path.Combine(folder, "AgentSetup_TKN" + Token + ".exe")));
            Assert.Equal(ActionResult.Success, run.Result);
            // TOKEN stays in the table as an empty string because the host's MsiSetProperty keeps
            // empty values instead of removing the key.
            Assert.Equal("", run.Properties["TOKEN"]);
        }
    }
}
