/*
 * Runs the whole program once per case, steering the stub installer through environment variables,
 * and compares the end state that ProgramRun records.
 */
using System;
using System.IO;
using Xunit;

namespace SolvoDex.PreInstaller.Tests
{
    // Downloading and installing end to end, against the stand-in server and installer of stubs/run.sh.
    public class InstallTests
    {
        [Fact]
        public void InstalledClientEndsOnTheLaunchScreenWithoutTheTempFolder()
        {
            // An installer exit of 0, with no register override, ends on LaunchForm with exit code
            // 0.
            Assert.Equal(new[] { "LaunchForm", "The installation is complete.", "0", "False", "100" }, Run("0", null));
        }

        [Theory]
        [InlineData("1", null, "ERROR_INSTALLATION_CLOSED", 1)]
        [InlineData("5", null, "ERROR_INSTALLATION_UNKNOWN", 5)]
        [InlineData("0", "0", "ERROR_ZALLEZA_NOT_INSTALLED", 1603)]
        public void InstallerOutcomeEndsOnTheErrorScreen(string installerExitCode, string register, string reason, int exitCode)
        {
            Assert.Equal(new[] { "ErrorForm", BELNERELUtility.GetString(reason), exitCode.ToString(), "False", "100" },
                         Run(installerExitCode, register));
        }

        [Fact]
        public void InstallerMissingOnTheServerIsADownloadError()
        {
            string served = Path.Combine(Environment.GetEnvironmentVariable("STUB_RUN_DIR"), "www");
            string[] end;

            // Hiding the served folder makes the installer download fail with 404. The finally
            // block restores it for later tests.
            Directory.Move(served, served + ".hidden");
            try
            {
                end = Run("0", null);
            }
            finally
            {
                Directory.Move(served + ".hidden", served);
            }

            Assert.Equal("ErrorForm", end[0]);
            Assert.StartsWith(BELNERELUtility.GetString("ERROR_IN_DOWNLOAD"), end[1]);
            Assert.Contains("404", end[1]);
            Assert.Equal("1603", end[2]);
        }

        private static string[] Run(string installerExitCode, string register)
        {
            // Setting a variable to null removes it, so each run starts without a leftover value.
            Environment.SetEnvironmentVariable("STUB_INSTALLER_EXIT_CODE", installerExitCode);
            Environment.SetEnvironmentVariable("STUB_INSTALLER_REGISTER", register);
            return ProgramRun.Isolated(() =>
            {
                ProgramRun.RecordEnd(ProgramRun.Start());
            });
        }
    }
}
