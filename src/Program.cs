using System;
using System.Windows.Forms;

namespace SolvoDex.PreInstaller
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            new DownloadForm().Show();
            // No main form: DownloadForm hides itself and hands on to ErrorForm or LaunchForm, which end the program.
            Application.Run();
        }
    }
}
