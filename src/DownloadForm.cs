/*
 * Shows a download window that fetches the installer matching this process's bitness into a temp
 * folder and rotates a feature slide show every ten seconds. When the download ends it runs the
 * installer and routes the exit code to a LaunchForm or an ErrorForm. The constructor wires things
 * in order: designer controls, link data, the slide show that creates the timer, then the
 * asynchronous WebClient download. WebClient events drive the rest: progress moves the bar, and
 * completion stops the timer and launches the installer. If a close confirmation is open, the
 * completion is parked in downloadStatus until the user answers, and every exit path deletes the
 * temp folder before the next form appears.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;
using System.Globalization;
using SolvoDex.PreInstaller.Properties;
using System.Threading;

namespace SolvoDex.PreInstaller
{
    public class DownloadForm : BaseForm
    {
        /// <summary>
        /// The URI string and the file name are concatenated as they are, so the URI must end with
        /// a separator for the name to become its last segment.
        /// </summary>
        String remoteUri = BELNERELUtility.GetString("REMOTE_URI");
        String fileName32 = BELNERELUtility.GetString("FILENAME_32");
        String fileName64 = BELNERELUtility.GetString("FILENAME_64");
        /// <summary>
        /// localPath is joined to fileName with no separator added, so the download lands inside
        /// the created folder only when the TEMPDIR value ends with one.
        /// </summary>
        String localPath = Path.GetTempPath() + BELNERELUtility.GetString("TEMPDIR");
        private string fileName;
        private WebClient client;
        /// <summary>
        /// Slide data is keyed by slide index; every dictionary needs key 0, and imageDict's count
        /// sets the cycle length.
        /// </summary>
        private Dictionary<int, Object> imageDict;
        private Dictionary<int, Object> featureTitleDict;
        private Dictionary<int, Object> feature1Dict;
        private Dictionary<int, Object> feature2Dict;
        private Dictionary<int, Object> feature3Dict;
        /// <summary>
        /// Counts timer ticks since start; ChangeSlideShow takes it modulo the image count to pick
        /// the slide.
        /// </summary>
        private int timerCycle = 0;
        /// <summary>
        /// Stays true while a close is being confirmed, and a completion that arrives meanwhile is
        /// kept in downloadStatus instead of launching.
        /// </summary>
        private bool closing = false;
        private AsyncCompletedEventArgs downloadStatus = null;

        private System.Windows.Forms.Timer timerEvent;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar download_progress;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.Label feature_textbox;
        private System.Windows.Forms.Label label_n1;
        private System.Windows.Forms.Label label_n2;
        private System.Windows.Forms.Label label_n3;
        private System.Windows.Forms.Label feature1_label;
        private System.Windows.Forms.Label feature2_label;
        private System.Windows.Forms.Label feature3_label;
        private System.Windows.Forms.LinkLabel linkLabel;
        private System.Windows.Forms.Label download_label;

        public DownloadForm()
        {
            // The slide show is set up before the download because the completion handler stops
            // timerEvent, which InitializeSlideShow creates.
            InitializeComponent();
            InitializeManualComponents();
            InitializeSlideShow();
            InitializeDownload();
        }

        private void InitializeManualComponents()
        {
            // The link's data is its own displayed text, which linkLabel_LinkClicked hands to
            // Process.Start.
            linkLabel.Links[0].LinkData = linkLabel.Text;
        }

        private void InitializeDownload()
        {
            // IntPtr is 8 bytes only in a 64-bit process, so the choice follows the bitness of
            // this process, not of the operating system.
            bool is64 = IntPtr.Size == 8;

            if (is64)
            {
                fileName = this.fileName64;
            }
            else
            {
                fileName = this.fileName32;
            }

            Uri remoteFile = new Uri(this.remoteUri + fileName);
            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(this.localPath);

            client = new WebClient();
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
            client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(client_DownloadFileCompleted);

            // The header is added before DownloadFileAsync so that it is sent with the request.
            client.Headers.Add("user-agent", BELNERELUtility.UserAgent);

            // Returns at once; the progress and completion events are raised later through the
            // synchronization context captured here, so the handlers can touch controls.
            client.DownloadFileAsync(remoteFile, this.localPath + fileName);
        }

        private void InitializeSlideShow()
        {
            // Images come from the invariant culture and texts from the current UI culture, so
            // images are shared across languages while the captions are localized.
            imageDict = BELNERELUtility.GetResourceDict(CultureInfo.InvariantCulture, "IMAGE");
            featureTitleDict = BELNERELUtility.GetResourceDict(CultureInfo.CurrentUICulture, "FEATURE");
            feature1Dict = BELNERELUtility.GetResourceDict(CultureInfo.CurrentUICulture, "FEAT1");
            feature2Dict = BELNERELUtility.GetResourceDict(CultureInfo.CurrentUICulture, "FEAT2");
            feature3Dict = BELNERELUtility.GetResourceDict(CultureInfo.CurrentUICulture, "FEAT3");

            download_label.Text = BELNERELUtility.GetString("DOWNLOAD_TEXT");

            timerEvent = new System.Windows.Forms.Timer();
            timerEvent.Interval = 10 * 1000; // ten seconds
            timerEvent.Tick += new EventHandler(ChangeSlideShow);
            timerEvent.Start();

            // Slide 0 is shown at once, and these casts throw if an entry holds another type.
            pictureBox.Image = (Image)imageDict[0];
            feature_textbox.Text = (string)featureTitleDict[0];
            feature1_label.Text = (string)feature1Dict[0];
            feature2_label.Text = (string)feature2Dict[0];
            feature3_label.Text = (string)feature3Dict[0];
        }

        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100, so the bar's range must accept those values.
            download_progress.Value = e.ProgressPercentage;
        }

        private void ChangeSlideShow(object source, EventArgs e)
        {
            timerCycle++;

            // With six images, ticks 1 to 5 show slides 1 to 5 and tick 6 gives 0, which restores
            // the initial layout and then reloads slide 0's content below.
            int currentSlide = timerCycle % imageDict.Count;

            if (currentSlide == 0)
            {
                RestoreSlideShow();
            }

            // Slides 1 and 2 move the highlight (bold text, blue number) to the next feature and
            // swap the image. They return before the text refresh, so slide 0's captions stay.
            if (currentSlide == 1)
            {
                feature1_label.Font = new Font(feature1_label.Font, FontStyle.Regular);
                feature2_label.Font = new Font(feature2_label.Font, FontStyle.Bold);

                label_n1.ForeColor = Color.FromArgb(153, 153, 153);
                label_n2.ForeColor = Color.FromArgb(57, 133, 188);

                // The picture is nudged by (7, 5) here and put back by RestoreSlideShow when the
                // cycle wraps to 0.
                pictureBox.Location = new Point(pictureBox.Location.X + 7, pictureBox.Location.Y + 5);
                pictureBox.Image = (Image)imageDict[currentSlide];
                return;
            }
            else if (currentSlide == 2)
            {
                feature2_label.Font = new Font(feature2_label.Font, FontStyle.Regular);
                feature3_label.Font = new Font(feature3_label.Font, FontStyle.Bold);

                label_n2.ForeColor = Color.FromArgb(153, 153, 153);
                label_n3.ForeColor = Color.FromArgb(57, 133, 188);

                pictureBox.Image = (Image)imageDict[currentSlide];
                return;
            }
            else if (currentSlide == 3)
            {
                // Slide 3 turns the numbered list into two bullets, hides the third item and shows
                // the link, then falls through to load its own texts.
                feature3_label.Font = new Font(feature3_label.Font, FontStyle.Regular);

                label_n2.Location = new Point(label_n2.Location.X, label_n2.Location.Y + 11);
                feature2_label.Location = new Point(feature2_label.Location.X, feature2_label.Location.Y + 13);

                label_n1.Text = "•";
                label_n2.Text = "•";

                label_n3.Visible = false;
                feature3_label.Visible = false;
                linkLabel.Visible = true;
            }
            else if (currentSlide == 5)
            {
                double fontSize = Convert.ToDouble(BELNERELUtility.GetString("FONT_SLIDE_5"));

                // The title takes feature1_label's font as regular and is then resized to 9
                // through ChangeFontSize.
                feature_textbox.Font = new Font(feature1_label.Font, FontStyle.Regular);
                feature_textbox.Font = BELNERELUtility.ChangeFontSize(feature_textbox.Font, 9);
                // These moves are relative to the current positions and are undone only by
                // RestoreSlideShow at slide 0.
                feature_textbox.Location = new Point(feature_textbox.Location.X - 30, feature_textbox.Location.Y - 10);

                linkLabel.Visible = false;

                feature1_label.Location = new Point(feature1_label.Location.X - 38, feature1_label.Location.Y + 38);
                feature1_label.Font = BELNERELUtility.ChangeFontSize(feature1_label.Font, fontSize);

                label_n1.Location = new Point(label_n1.Location.X - 32, label_n1.Location.Y + 38);

                feature2_label.Location = new Point(feature2_label.Location.X - 38, feature2_label.Location.Y + 20);
                feature2_label.Font = BELNERELUtility.ChangeFontSize(feature2_label.Font, fontSize);

                label_n2.Location = new Point(label_n2.Location.X - 32, label_n2.Location.Y + 20);

                pictureBox.Location = new Point(pictureBox.Location.X - 18, pictureBox.Location.Y);
            }

            // Slides 0, 3, 4 and 5 reach this point and look up that index in all five
            // dictionaries, so the text dictionaries need those keys.
            if (currentSlide < imageDict.Count)
            {
                pictureBox.Image = (Image)imageDict[currentSlide];
                feature_textbox.Text = (string)featureTitleDict[currentSlide];
                feature1_label.Text = (string)feature1Dict[currentSlide];
                feature2_label.Text = (string)feature2Dict[currentSlide];
                feature3_label.Text = (string)feature3Dict[currentSlide];
            }
        }

        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Stops the rotation as soon as the download ends, whether it succeeded, failed or was
            // cancelled.
            timerEvent.Stop();

            if (closing)
            {
                // save the completed event, if the user wants to continue.
                downloadStatus = e;
            }
            else
            {
                LaunchDownload(e);
            }
        }

        private void LaunchDownload(AsyncCompletedEventArgs args)
        {
            Process process = null;

            // The form is hidden first because WaitForExit below blocks the UI thread until the
            // installer exits.
            this.Hide();

            if (args.Error == null)
            {
                try
                {
                    process = Process.Start(this.localPath + fileName);
                }
                catch (Exception e)
                {
                    // Both a failed download and a failed start are reported with code 1603, with
                    // the exception message appended to a localized prefix.
                    this.launchError(BELNERELUtility.GetString("ERROR_AFTER_DOWNLOAD") + e.Message, 1603);
                }
            }
            else
            {
                this.launchError(BELNERELUtility.GetString("ERROR_IN_DOWNLOAD") + args.Error.Message, 1603);
            }

            if (process != null)
            {
                process.WaitForExit();

                // Exit codes 0 and 3010 lead to launchBELNEREL only when GetHeleniRegistryKey
                // returns a key; otherwise they become a 1603 error.
                if (process.ExitCode == 0 || process.ExitCode == 3010)
                {
                    if (BELNERELUtility.GetHeleniRegistryKey() != null)
                    {
                        launchBELNEREL(process.ExitCode);
                    }
                    else
                    {
                        launchError(BELNERELUtility.GetString("ERROR_ZALLEZA_NOT_INSTALLED"), 1603);
                    }
                }
                else if (process.ExitCode == -1)
                {
                    // The remaining codes map to their own message keys and are passed to
                    // ErrorForm unchanged.
                    this.launchError(BELNERELUtility.GetString("ERROR_INSTALLATION_CANCEL"), process.ExitCode);
                }
                else if (process.ExitCode == 1)
                {
                    this.launchError(BELNERELUtility.GetString("ERROR_INSTALLATION_CLOSED"), process.ExitCode);
                }
                else if (process.ExitCode == 1602)
                {
                    this.launchError(BELNERELUtility.GetString("ERROR_USER_CANCEL"), process.ExitCode);
                }
                else if (process.ExitCode == 1638)
                {
                    this.launchError(BELNERELUtility.GetString("ERROR_PRODUCT_VERSION"), process.ExitCode);
                }
                else
                {
                    this.launchError(BELNERELUtility.GetString("ERROR_INSTALLATION_UNKNOWN"), process.ExitCode);
                }

                process.Dispose();
            }
        }

        private void launchBELNEREL(int exitCode)
        {
            // The temp folder is removed before the next form is shown, the same as on the error
            // path.
            deleteTempFiles();

            LaunchForm launchForm;

            // Exit code 0 uses the one-argument constructor, while 3010 passes false as the second
            // argument.
            if (exitCode == 0)
            {
                launchForm = new LaunchForm(this.Location);
            }
            else
            {
                launchForm = new LaunchForm(this.Location, false);
            }

            launchForm.Show();
            launchForm.BringToFront();
        }

        private void launchError(string errorReason, int errorCode)
        {
            deleteTempFiles();

            // The next form opens at this form's location, so it appears in place of the hidden
            // window.
            ErrorForm errorForm = new ErrorForm(this.Location, errorReason, errorCode);

            errorForm.Show();
            errorForm.BringToFront();
        }

        private void deleteTempFiles()
        {
            try
            {
                // Waits one second, then deletes the folder and the installer in it. An
                // IOException is swallowed and the folder may remain; other exceptions propagate.
                Thread.Sleep(1000);
                Directory.Delete(this.localPath, true);
            }
            catch (IOException)
            {
            }
        }
        private void DownloadForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Set before the modal box opens because the download can finish while the box is up,
            // and the completion handler then parks its result.
            closing = true;

            if (e.CloseReason == CloseReason.UserClosing)
            {
                DialogResult confirmation = MessageBox.Show(BELNERELUtility.GetString("CANCEL_INSTALLATION_MSG"),
                   BELNERELUtility.GetString("CANCEL_INSTALLATION_CAPTION"), MessageBoxButtons.YesNo);

                // On No the close is cancelled, and a download that finished meanwhile is launched
                // now from the stored result.
                if (confirmation == DialogResult.No)
                {
                    e.Cancel = true;
                    closing = false;

                    if (downloadStatus != null)
                    {
                        LaunchDownload(downloadStatus);
                    }
                }
                else if (client != null)
                {
                    // Handlers are detached before CancelAsync so the cancellation's completion
                    // event never reaches client_DownloadFileCompleted and the installer path.
                    client.DownloadProgressChanged -= new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                    client.DownloadFileCompleted -= new AsyncCompletedEventHandler(client_DownloadFileCompleted);
                    client.CancelAsync();
                    client.Dispose();
                    this.Hide();
                    timerEvent.Stop();
                    // Reports the cancellation as 1602 through the same error path, which also
                    // deletes the temp folder.
                    this.launchError(BELNERELUtility.GetString("ERROR_USER_CANCEL"), 1602);
                }
            }
        }

        private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(e.Link.LinkData.ToString());
        }

        private void RestoreSlideShow()
        {
            // Positions and fonts are read back through GetDownloadFormObject, undoing every
            // relative move and font change from slides 1 to 5. The number labels get their
            // digits, highlight colors and visibility back.
            pictureBox.Location = (Point)BELNERELUtility.GetDownloadFormObject("pictureBox.Location");

            feature_textbox.Location = (Point)BELNERELUtility.GetDownloadFormObject("feature_textbox.Location");
            feature_textbox.Font = (Font)BELNERELUtility.GetDownloadFormObject("feature_textbox.Font");

            label_n1.Location = (Point)BELNERELUtility.GetDownloadFormObject("label_n1.Location");
            label_n1.Text = "1";
            label_n1.ForeColor = Color.FromArgb(57, 133, 188);

            label_n2.Location = (Point)BELNERELUtility.GetDownloadFormObject("label_n2.Location");
            label_n2.Text = "2";
            label_n2.ForeColor = Color.FromArgb(153, 153, 153);

            label_n3.Location = (Point)BELNERELUtility.GetDownloadFormObject("label_n3.Location");
            label_n3.ForeColor = Color.FromArgb(153, 153, 153);
            label_n3.Visible = true;

            feature1_label.Location = (Point)BELNERELUtility.GetDownloadFormObject("feature1_label.Location");
            feature1_label.Font = (Font)BELNERELUtility.GetDownloadFormObject("feature1_label.Font");

            feature2_label.Location = (Point)BELNERELUtility.GetDownloadFormObject("feature2_label.Location");
            feature2_label.Font = (Font)BELNERELUtility.GetDownloadFormObject("feature2_label.Font");

            feature3_label.Location = (Point)BELNERELUtility.GetDownloadFormObject("feature3_label.Location");
            feature3_label.Font = (Font)BELNERELUtility.GetDownloadFormObject("feature3_label.Font");
            feature3_label.Visible = true;
        }

        #region Generated Code
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each SetChildIndex(..., 0) brings its control to the front of the z-order, so the last
        /// call leaves feature3_label topmost.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloadForm));
            this.download_progress = new System.Windows.Forms.ProgressBar();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.feature_textbox = new System.Windows.Forms.Label();
            this.label_n1 = new System.Windows.Forms.Label();
            this.label_n2 = new System.Windows.Forms.Label();
            this.label_n3 = new System.Windows.Forms.Label();
            this.feature1_label = new System.Windows.Forms.Label();
            this.feature2_label = new System.Windows.Forms.Label();
            this.feature3_label = new System.Windows.Forms.Label();
            this.linkLabel = new System.Windows.Forms.LinkLabel();
            this.download_label = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // download_progress
            // 
            resources.ApplyResources(this.download_progress, "download_progress");
            this.download_progress.Name = "download_progress";
            // 
            // pictureBox
            // 
            this.pictureBox.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            // 
            // feature_textbox
            // 
            resources.ApplyResources(this.feature_textbox, "feature_textbox");
            this.feature_textbox.BackColor = System.Drawing.Color.Transparent;
            this.feature_textbox.Name = "feature_textbox";
            // 
            // label_n1
            // 
            resources.ApplyResources(this.label_n1, "label_n1");
            this.label_n1.BackColor = System.Drawing.Color.Transparent;
            this.label_n1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(57)))), ((int)(((byte)(133)))), ((int)(((byte)(188)))));
            this.label_n1.Name = "label_n1";
            // 
            // label_n2
            // 
            resources.ApplyResources(this.label_n2, "label_n2");
            this.label_n2.BackColor = System.Drawing.Color.Transparent;
            this.label_n2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(153)))), ((int)(((byte)(153)))));
            this.label_n2.Name = "label_n2";
            // 
            // label_n3
            // 
            resources.ApplyResources(this.label_n3, "label_n3");
            this.label_n3.BackColor = System.Drawing.Color.Transparent;
            this.label_n3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(153)))), ((int)(((byte)(153)))));
            this.label_n3.Name = "label_n3";
            // 
            // feature1_label
            // 
            resources.ApplyResources(this.feature1_label, "feature1_label");
            this.feature1_label.BackColor = System.Drawing.Color.Transparent;
            this.feature1_label.Name = "feature1_label";
            // 
            // feature2_label
            // 
            resources.ApplyResources(this.feature2_label, "feature2_label");
            this.feature2_label.BackColor = System.Drawing.Color.Transparent;
            this.feature2_label.Name = "feature2_label";
            // 
            // feature3_label
            // 
            resources.ApplyResources(this.feature3_label, "feature3_label");
            this.feature3_label.BackColor = System.Drawing.Color.Transparent;
            this.feature3_label.Name = "feature3_label";
            // 
            // linkLabel
            // 
            resources.ApplyResources(this.linkLabel, "linkLabel");
            this.linkLabel.BackColor = System.Drawing.Color.Transparent;
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.TabStop = true;
            this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
            // 
            // download_label
            // 
            resources.ApplyResources(this.download_label, "download_label");
            this.download_label.BackColor = System.Drawing.Color.Transparent;
            this.download_label.Name = "download_label";
            // 
            // DownloadForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.feature3_label);
            this.Controls.Add(this.download_label);
            this.Controls.Add(this.feature2_label);
            this.Controls.Add(this.feature1_label);
            this.Controls.Add(this.label_n3);
            this.Controls.Add(this.label_n2);
            this.Controls.Add(this.label_n1);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.download_progress);
            this.Controls.Add(this.feature_textbox);
            this.Controls.Add(this.linkLabel);
            this.Name = "DownloadForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DownloadForm_FormClosing);
            this.Controls.SetChildIndex(this.linkLabel, 0);
            this.Controls.SetChildIndex(this.feature_textbox, 0);
            this.Controls.SetChildIndex(this.download_progress, 0);
            this.Controls.SetChildIndex(this.pictureBox, 0);
            this.Controls.SetChildIndex(this.label_n1, 0);
            this.Controls.SetChildIndex(this.label_n2, 0);
            this.Controls.SetChildIndex(this.label_n3, 0);
            this.Controls.SetChildIndex(this.feature1_label, 0);
            this.Controls.SetChildIndex(this.feature2_label, 0);
            this.Controls.SetChildIndex(this.download_label, 0);
            this.Controls.SetChildIndex(this.feature3_label, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
