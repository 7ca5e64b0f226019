/*
 * Drives the installer download: it resolves the installer URL from the configured web services
 * address and hands it to DownloadClient. On failure it shows an error dialog, and the dialog's
 * close reason decides whether to try again.
 */
using System;
using System.Windows.Forms;

namespace SolvoDex.PreInstaller {
    public enum CloseReason {
        Retry = 1,
        Skip = 2
    }

    class WebServicesDownloader {
        private ApplicationSettings m_appSettings = null;
        private ErrorForm m_errorForm;
        private CloseReason m_action;
        private DownloadClient m_downloader;
        private string m_installerURL = null;
        private string m_settingsFilePath = Application.StartupPath + BELNERELUtility.GetString("APPSETTINGSDIR");

        public WebServicesDownloader() {
            m_errorForm = new ErrorForm();
            m_action = CloseReason.Retry;
            m_appSettings = new ApplicationSettings(m_settingsFilePath);
        }

        /// <summary>
        /// Loops until a download succeeds (true) or the user closes the error form with Skip
        /// (false); m_action starts as Retry but is only read after the first dialog.
        /// </summary>
        public bool Run() {
            do {
                if (GetInstallerURL()) {
                    m_downloader = new DownloadClient(m_installerURL, m_appSettings);

                    if (m_downloader.Run()) {
                        return true;
                    }
                }

                // If all else was fine, but something bad happened just after
                Environment.ExitCode = 1603;

                ShowErrorForm();
            } while (m_action == CloseReason.Retry);

            return false;
        }

        /// <summary>
        /// Shows the error form first, and runs the whole download loop again only when the user
        /// picks Retry.
        /// </summary>
        public bool RestartDownload() {
            ShowErrorForm();
            return m_action == CloseReason.Retry && this.Run();
        }

        private void ShowErrorForm() {
            m_errorForm.BringToFront();
            m_errorForm.ShowDialog();

            m_action = m_errorForm.CloseReason;
        }

        private bool GetInstallerURL() {
            m_installerURL = BELNERELUtility.GetInstallerURL(m_appSettings.WebServicesAddress);
            return !string.IsNullOrEmpty(m_installerURL);
        }
    }
}
