/*
 * Drives DownloadForm, the first screen, inside ProgramRun.Isolated. One test steps the slideshow
 * timer by hand and checks each of the six slides, then checks that the seventh tick restores the
 * first layout. The other closes the window, answers the confirmation with Yes from a timer, and
 * checks that the recorded end is the user-cancel error screen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace SolvoDex.PreInstaller.Tests
{
    public class DownloadFormTests
    {
        [Fact]
        public void TimerShowsTheSixSlidesAndThenRestoresTheFirstLayout()
        {
            ProgramRun.Isolated(() =>
            {
                DownloadForm form = ProgramRun.Start();
                string[] version = Application.ProductVersion.Split('.');
                Assert.EndsWith(" " + version[0] + "." + version[1], form.Controls["title_label"].Text);

                Timer timer = ProgramRun.Field<Timer>(form, "timerEvent");
                Dictionary<int, object> images = ProgramRun.Field<Dictionary<int, object>>(form, "imageDict");
                PictureBox picture = (PictureBox)form.Controls["pictureBox"];
                Label title = (Label)form.Controls["feature_textbox"];
                Label[] lines = { (Label)form.Controls["feature1_label"], (Label)form.Controls["feature2_label"],
                                  (Label)form.Controls["feature3_label"] };
                LinkLabel link = (LinkLabel)form.Controls["linkLabel"];
                Point[] layout = { picture.Location, title.Location, lines[0].Location, lines[1].Location };
                Font titleFont = title.Font;

                Assert.Equal(6, images.Count);
                for (int tick = 0; tick <= 6; tick++)
                {
                    if (tick > 0)
                    {
                        // OnTick is protected, so reflection raises Tick at once instead of
                        // waiting out the interval. Tick 0 checks the state before any tick.
                        typeof(Timer).GetMethod("OnTick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(timer, new object[] { EventArgs.Empty });
                    }
                    int slide = tick % 6;
                    // Slides 1 and 2 reuse slide 0's text keys. Tick 2 expects FEATURE_0, and tick
                    // 5 expects FEATURE_5.
                    int textSlide = (slide == 1 || slide == 2) ? 0 : slide;

                    Assert.Same(images[slide], picture.Image);
                    Assert.Equal(BELNERELUtility.GetString("FEATURE_" + textSlide), title.Text);
                    for (int line = 0; line < 3; line++)
                    {
                        Assert.Equal(BELNERELUtility.GetString("FEAT" + (line + 1) + "_" + textSlide), lines[line].Text);
                        // Only on slides 0 to 2 is one line bold, the one whose index equals the
                        // slide (slide 1 bolds feature2_label). From slide 3 on, none is bold.
                        Assert.Equal(slide < 3 && line == slide, lines[line].Font.Bold);
                    }
                    // The link is visible on slides 3 and 4 only.
                    Assert.Equal(slide == 3 || slide == 4, link.Visible);
                }

                // Tick 6 wraps to slide 0, so positions, title font and the third line must match
                // what was captured before the first tick.
                Assert.Equal(layout, new[] { picture.Location, title.Location, lines[0].Location, lines[1].Location });
                Assert.Equal(titleFont, title.Font);
                Assert.True(lines[2].Visible);
                // The link's data must equal its shown text.
                Assert.Equal(link.Text, link.Links[0].LinkData);
            });
        }

        [Fact]
        public void ClosingTheWindowAsksAndYesCancelsTheInstallation()
        {
            string[] end = ProgramRun.Isolated(() =>
            {
                DownloadForm form = ProgramRun.Start();
                // The confirmation is modal and holds form.Close until answered. This timer ticks
                // inside the dialog's message loop, finds the dialog and answers it.
                Timer answer = new Timer { Interval = 50 };
                answer.Tick += (sender, e) =>
                {
                    Form question = Application.OpenForms.Cast<Form>().FirstOrDefault(open => open.Modal);
                    if (question != null)
                    {
                        answer.Stop();
                        // The caption is stored in AppDomain data and compared after Close
                        // returns.
                        AppDomain.CurrentDomain.SetData("question", question.Text);
                        question.DialogResult = DialogResult.Yes;
                    }
                };
                answer.Start();

                form.Close();
                ProgramRun.RecordEnd(form);
                Assert.True(form.IsDisposed);
                Assert.Equal(BELNERELUtility.GetString("CANCEL_INSTALLATION_CAPTION"), AppDomain.CurrentDomain.GetData("question"));
            });

            // Compares only the first four recorded values: cancelling must end on ErrorForm with
            // the cancel reason and exit code 1602.
            Assert.Equal(new[] { "ErrorForm", BELNERELUtility.GetString("ERROR_USER_CANCEL"), "1602", "False" }, end.Take(4));
        }
    }
}
