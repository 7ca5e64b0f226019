/*
 * Shows an install failure: the constructor places the window, shows the reason, appends the code
 * to the label's preset "Error code: " text (1638 gives "Error code: 1638") and sets the process
 * exit code. Closing it calls Application.Exit, which ends the whole application.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SolvoDex.PreInstaller
{
    public class ErrorForm : BaseForm
    {
        private System.Windows.Forms.Label error_label;
        private System.Windows.Forms.Label code_label;

        public ErrorForm(Point location, string errorReason, int errorCode)
        {
            InitializeComponent();

            this.Location = location;
            error_label.Text = errorReason;
            code_label.Text += errorCode;

            Environment.ExitCode = errorCode;
        }

        private void ErrorForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Application.Exit();
        }

        #region Generated Code
        private void InitializeComponent()
        {
            this.error_label = new System.Windows.Forms.Label();
            this.code_label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // error_label
            // 
            this.error_label.BackColor = System.Drawing.Color.Transparent;
            this.error_label.Location = new System.Drawing.Point(20, 110);
            this.error_label.Name = "error_label";
            this.error_label.Size = new System.Drawing.Size(460, 120);
            // 
            // code_label
            // 
            this.code_label.BackColor = System.Drawing.Color.Transparent;
            this.code_label.Location = new System.Drawing.Point(20, 240);
            this.code_label.Name = "code_label";
            this.code_label.Size = new System.Drawing.Size(460, 20);
            this.code_label.Text = "Error code: ";
            // 
            // ErrorForm
            // 
            this.Controls.Add(this.error_label);
            this.Controls.Add(this.code_label);
            this.Name = "ErrorForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ErrorForm_FormClosed);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
