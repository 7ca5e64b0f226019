/*
 * Final screen after installing. The constructor places the window and stores whether Finish
 * should start the client. When it should not, the constructor asks for a restart instead. Finish
 * reads ClientPath from the key returned by BELNERELUtility.GetHeleniRegistryKey and starts that
 * program, shows a localized message if anything throws, then closes. Closing exits the
 * application.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using Microsoft.Win32;

namespace SolvoDex.PreInstaller
{
    public class LaunchForm : BaseForm
    {
        private bool launch;

        private System.Windows.Forms.PictureBox congrat_pictureBox;
        private System.Windows.Forms.Label complete_label;
        private System.Windows.Forms.Button finish_button;

        /// <summary>
        /// Defaults to starting the client when Finish is pressed.
        /// </summary>
        public LaunchForm(Point location) : this(location, true)
        {
        }

        public LaunchForm(Point location, bool launch)
        {
            InitializeComponent();

            this.Location = location;
            this.launch = launch;

            // The restart sentence is appended, so the label reads "The installation is complete.
            // Please restart…".
            if (!launch)
            {
                complete_label.Text += " Please restart your computer before you start the client.";
            }
        }

        private void finish_button_Click(object sender, EventArgs e)
        {
            if (launch)
            {
                try
                {
                    using (RegistryKey key = BELNERELUtility.GetHeleniRegistryKey())
                    {
                        // A missing ClientPath value casts to null, and whatever Process.Start
                        // throws for it is caught below.
                        Process.Start((string)key.GetValue("ClientPath"));
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show(BELNERELUtility.GetString("ERROR_STARTING_ZALLEZA"));
                }
            }

            // Reached whether or not the start worked, so Finish always ends the program through
            // LaunchForm_FormClosed.
            this.Close();
        }

        private void LaunchForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Application.Exit();
        }

        #region Generated Code
        private void InitializeComponent()
        {
            this.congrat_pictureBox = new System.Windows.Forms.PictureBox();
            this.complete_label = new System.Windows.Forms.Label();
            this.finish_button = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.congrat_pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // congrat_pictureBox
            // 
            this.congrat_pictureBox.BackColor = System.Drawing.Color.Transparent;
            this.congrat_pictureBox.Image = global::SolvoDex.PreInstaller.Properties.Resources.CONGRAT1;
            this.congrat_pictureBox.Location = new System.Drawing.Point(20, 110);
            this.congrat_pictureBox.Name = "congrat_pictureBox";
            this.congrat_pictureBox.Size = new System.Drawing.Size(160, 160);
            this.congrat_pictureBox.TabStop = false;
            // 
            // complete_label
            // 
            this.complete_label.BackColor = System.Drawing.Color.Transparent;
            this.complete_label.Location = new System.Drawing.Point(200, 110);
            this.complete_label.Name = "complete_label";
            this.complete_label.Size = new System.Drawing.Size(280, 120);
            this.complete_label.Text = "The installation is complete.";
            // 
            // finish_button
            // 
            this.finish_button.Location = new System.Drawing.Point(385, 310);
            this.finish_button.Name = "finish_button";
            this.finish_button.Size = new System.Drawing.Size(95, 25);
            this.finish_button.Text = "Finish";
            this.finish_button.Click += new System.EventHandler(this.finish_button_Click);
            // 
            // LaunchForm
            // 
            this.Controls.Add(this.congrat_pictureBox);
            this.Controls.Add(this.complete_label);
            this.Controls.Add(this.finish_button);
            this.Name = "LaunchForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LaunchForm_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.congrat_pictureBox)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
