/*
 * Checks both end screens directly. The error test shows an unrelated form first. This proves that
 * closing ErrorForm ends the whole message loop, not just that window. The launch test writes the
 * registry path the app reads, then expects the stub client's log only when no restart is due.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace SolvoDex.PreInstaller.Tests
{
    public class EndScreenTests
    {
        [Fact]
        public void ErrorScreenSetsTheExitCodeAndClosingItEndsTheProgram()
        {
            Form other = new Form();
            other.Show();
            ErrorForm form = new ErrorForm(new Point(40, 30), "reason", 1638);
            form.Show();

            Assert.Equal(new Point(40, 30), form.Location);
            Assert.Equal("reason", form.Controls["error_label"].Text);
            Assert.EndsWith("1638", form.Controls["code_label"].Text);
            Assert.Equal(1638, Environment.ExitCode);

            form.Close();
            // The constructor set the test process's own exit code, so it is put back to 0.
            Environment.ExitCode = 0;
            // Application.Exit closed every open form, including this one.
            Assert.True(other.IsDisposed);
        }

        [Fact]
        public void FinishStartsTheInstalledClientUnlessARestartIsDue()
        {
            string log = Path.Combine(Environment.GetEnvironmentVariable("STUB_RUN_DIR"), "client.log");
            File.Delete(log);
            // When the test process is 64-bit, the key is written under Wow6432Node, the 32-bit
            // registry view.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey((IntPtr.Size == 8) ? @"SOFTWARE\Wow6432Node\MellaDor\Heleni" : @"Software\MellaDor\Heleni"))
            {
                key.SetValue("ClientPath", Environment.GetEnvironmentVariable("STUB_CLIENT"));
            }

            Finish(new LaunchForm(Point.Empty, false));
            // Gives a wrongly started client time to write its log before asserting none exists.
            Thread.Sleep(1000);
            Assert.False(File.Exists(log));

            Finish(new LaunchForm(Point.Empty));
            Stopwatch watch = Stopwatch.StartNew();
            // Process.Start does not wait, so this polls up to 10 seconds for the client's log.
            while (!File.Exists(log) && watch.Elapsed.TotalSeconds < 10)
            {
                Thread.Sleep(50);
            }
            Assert.True(File.Exists(log));
        }

        private static void Finish(LaunchForm form)
        {
            form.Show();
            ((Button)form.Controls["finish_button"]).PerformClick();
            // Finish closes the form on every path, and a form shown with Show is disposed when
            // closed.
            Assert.True(form.IsDisposed);
        }
    }
}
