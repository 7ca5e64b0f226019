/*
 * Provides the common window for the pre-installer forms. It is a fixed-size white window whose
 * title, subtitle and logo are laid out from resources, and whose title gets the running product's
 * major.minor version appended. The area below y = 88 is painted with a vertical gradient between
 * two configured colors, and derived forms inherit both the layout and the painting.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using SolvoDex.PreInstaller.Properties;

namespace SolvoDex.PreInstaller
{
    public class BaseForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label title_label;
        private System.Windows.Forms.Label subtitle_label;
        private System.Windows.Forms.PictureBox logo_pictureBox;

        /// <summary>
        /// Gradient end colors are parsed from HTML color strings read through
        /// BELNERELUtility.GetString, once per form instance when it is constructed.
        /// </summary>
        private Color cUp = ColorTranslator.FromHtml(BELNERELUtility.GetString("GRADIENT_UP"));
        private Color cDown = ColorTranslator.FromHtml(BELNERELUtility.GetString("GRADIENT_DOWN"));

        public BaseForm()
        {
            InitializeComponent();

            string[] versionSplit = Application.ProductVersion.Split('.');

            if (versionSplit.Length >= 2)
            {
                title_label.Text += versionSplit[0] + "." + versionSplit[1];
            }
            else
            {
                title_label.Text += "2.0";
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The gradient runs from cUp at y = 88 to cDown at the form's bottom edge, while the
            // strip above 88 keeps the white BackColor.
            LinearGradientBrush brush = new LinearGradientBrush(new Point(0, 88), new Point(0, this.Height), cUp, cDown);

            Rectangle rectangle = new Rectangle(0, 88, this.Width, this.Height);
            e.Graphics.FillRectangle(brush, rectangle);
            brush.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit Dispose, not from the
            // finalizer path.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Generated Code
        /// <summary>
        /// Texts, positions and sizes come from the form's resources, so a localized resource set
        /// can change them; autoscaling is switched off.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseForm));
            this.title_label = new System.Windows.Forms.Label();
            this.subtitle_label = new System.Windows.Forms.Label();
            this.logo_pictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.logo_pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // title_label
            // 
            resources.ApplyResources(this.title_label, "title_label");
            this.title_label.Name = "title_label";
            // 
            // subtitle_label
            // 
            resources.ApplyResources(this.subtitle_label, "subtitle_label");
            this.subtitle_label.Name = "subtitle_label";
            // 
            // logo_pictureBox
            // 
            this.logo_pictureBox.Image = global::SolvoDex.PreInstaller.Properties.Resources.Logo;
            resources.ApplyResources(this.logo_pictureBox, "logo_pictureBox");
            this.logo_pictureBox.Name = "logo_pictureBox";
            this.logo_pictureBox.TabStop = false;
            // 
            // BaseForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.logo_pictureBox);
            this.Controls.Add(this.subtitle_label);
            this.Controls.Add(this.title_label);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BaseForm";
            ((System.ComponentModel.ISupportInitialize)(this.logo_pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
