// Stands for TheArtOfDev HtmlRenderer's HtmlPanel, a control that renders HTML (not served here).
// The stand-in is a scrolling panel that shows the HTML's text, with the line breaks of <br> and
// the block tags; styles, tables and images are not drawn.
using System;
using System.Drawing;
using System.Windows.Forms;
using Stubs.Shared;

namespace TheArtOfDev.HtmlRenderer.WinForms
{
    public class HtmlPanel : Panel
    {
        private readonly Label mText = new Label { AutoSize = true, Location = new Point(2, 2) };
        private string mHtml = "";

        public HtmlPanel()
        {
            AutoScroll = true;
            Controls.Add(mText);
        }

        /// <summary>
        /// The HTML shown; reading it back gives the HTML that was set.
        /// </summary>
        public override string Text
        {
            get { return mHtml; }
            set
            {
                mHtml = value ?? "";
                mText.Text = HtmlText.ToPlain(mHtml);
                FitText();
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            FitText();
        }

        private void FitText()
        {
            mText.MaximumSize = new Size(Math.Max(1, ClientSize.Width - 6), 0);
        }
    }
}
