using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolvoDex.PreInstaller.Tests
{
    // Starts the program as Program.Main does, in an AppDomain of its own: each run reads a registry
    // folder of its own and leaves no download or timer behind for a later test.
    static class ProgramRun
    {
        public static string[] Isolated(CrossAppDomainDelegate body)
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            AppDomain domain = AppDomain.CreateDomain("run", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("body", body);
                domain.DoCallBack(RunBody);
                return (string[])domain.GetData("end");
            }
            finally
            {
                AppDomain.Unload(domain);
                Environment.ExitCode = 0;
            }
        }

        private static void RunBody()
        {
            try
            {
                ((CrossAppDomainDelegate)AppDomain.CurrentDomain.GetData("body"))();
            }
            catch (Exception e)
            {
                // xunit's own exceptions do not cross AppDomains
                throw new Exception(e.ToString());
            }
        }

        public static DownloadForm Start()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            DownloadForm form = new DownloadForm();
            form.Show();
            return form;
        }

        // Keeps the end screen that the run comes to: its name, its text, the exit code, whether the temp folder
        // is left, and where the download window's progress bar stands.
        public static void RecordEnd(DownloadForm start)
        {
            Stopwatch watch = Stopwatch.StartNew();
            Form end = null;
            while (end == null && watch.Elapsed.TotalSeconds < 60)
            {
                Application.DoEvents();
                end = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form is ErrorForm || form is LaunchForm);
                Thread.Sleep(20);
            }
            if (end == null)
            {
                throw new TimeoutException("No end screen");
            }

            string text = end.Controls[end is ErrorForm ? "error_label" : "complete_label"].Text;
            AppDomain.CurrentDomain.SetData("end", new[] { end.GetType().Name, text, Environment.ExitCode.ToString(),
                                                           Directory.Exists(BELNERELUtility.GetTempPath()).ToString(),
                                                           Field<ProgressBar>(start, "download_progress").Value.ToString() });
            end.Close();
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }
}
