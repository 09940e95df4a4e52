// Stands for the Syncfusion Windows Forms tool controls (Syncfusion.Windows.Forms.Tools): a paid
// suite that no registry serves. Each stand-in derives from the nearest System.Windows.Forms
// control, so forms that hold them open and work; the extra members are the ones the project's
// files call, doing what their names say. Look-and-feel settings (themes, renderers, touch sizes,
// gradients) are kept but change nothing.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    /// <summary>
    /// Side of the split button on which its drop-down opens.
    /// </summary>
    public enum Position
    {
        Bottom,
        Left,
        Right
    }

    /// <summary>
    /// Look of a split button; the stand-in draws with the button's own look.
    /// </summary>
    public class SplitButtonRenderer
    {
    }

    /// <summary>
    /// An item of a split button's drop-down.
    /// </summary>
    public class toolstripitem : ToolStripMenuItem
    {
    }

    /// <summary>
    /// A button with an arrow part at its right that opens a drop-down of items. A click on the
    /// button part raises Click, unless ShowDropDownOnButtonClick asks for the drop-down there too.
    /// </summary>
    public class SplitButton : Button
    {
        private const int mArrowWidth = 16;
        private readonly ContextMenuStrip mDropDown = new ContextMenuStrip();
        private bool mArrowPressed;

        public SplitButton()
        {
            mDropDown.ItemClicked += (s, e) => DropDowItemClicked?.Invoke(this, e);
        }

        /// <summary>
        /// Raised when an item of the drop-down is clicked (the name is the library's).
        /// </summary>
        public event ToolStripItemClickedEventHandler DropDowItemClicked;

        public ToolStripItemCollection DropDownItems => mDropDown.Items;

        public Position DropDownPosition { get; set; } = Position.Bottom;

        public bool ShowDropDownOnButtonClick { get; set; }

        public SplitButtonRenderer Renderer { get; set; }

        public Size BeforeTouchSize { get; set; }

        public string ThemeName { get; set; }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            mArrowPressed = e.X >= Width - mArrowWidth;
            base.OnMouseDown(e);
        }

        protected override void OnClick(EventArgs e)
        {
            bool arrow = mArrowPressed;
            mArrowPressed = false;
            if (arrow || ShowDropDownOnButtonClick)
                ShowDropDown();
            else
                base.OnClick(e);
        }

        private void ShowDropDown()
        {
            if (mDropDown.Items.Count == 0)
                return;

            switch (DropDownPosition)
            {
                case Position.Left:
                    mDropDown.Show(this, new Point(0, 0), ToolStripDropDownDirection.Left);
                    break;
                case Position.Right:
                    mDropDown.Show(this, new Point(Width, 0), ToolStripDropDownDirection.Right);
                    break;
                default:
                    mDropDown.Show(this, new Point(0, Height), ToolStripDropDownDirection.BelowRight);
                    break;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int left = Width - mArrowWidth;
            int midY = Height / 2;
            Color c = Enabled ? ForeColor : SystemColors.GrayText;
            using (Pen pen = new Pen(SystemColors.ControlDark))
            {
                e.Graphics.DrawLine(pen, left, 4, left, Height - 5);
            }
            using (SolidBrush brush = new SolidBrush(c))
            {
                e.Graphics.FillPolygon(brush, new[] { new Point(left + 4, midY - 2), new Point(left + 12, midY - 2), new Point(left + 8, midY + 2) });
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                mDropDown.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// A check box that can show an image for its checked state and draw a coloured border.
    /// </summary>
    public class CheckBoxAdv : CheckBox, ISupportInitialize
    {
        private Image mCheckedImage;
        private bool mImageCheckBox;
        private BorderStyle mBorderStyle = BorderStyle.None;
        private Color mBorderColor = SystemColors.ControlDark;

        public Size BeforeTouchSize { get; set; }

        public Color BorderColor
        {
            get { return mBorderColor; }
            set { mBorderColor = value; Invalidate(); }
        }

        public BorderStyle BorderStyle
        {
            get { return mBorderStyle; }
            set { mBorderStyle = value; Invalidate(); }
        }

        public Image CheckedImage
        {
            get { return mCheckedImage; }
            set { mCheckedImage = value; ShowStateImage(); }
        }

        /// <summary>
        /// When set, the checked state is shown by CheckedImage.
        /// </summary>
        public bool ImageCheckBox
        {
            get { return mImageCheckBox; }
            set { mImageCheckBox = value; ShowStateImage(); }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            ShowStateImage();
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            ShowStateImage();
            base.OnCheckedChanged(e);
        }

        private void ShowStateImage()
        {
            if (mImageCheckBox)
                Image = Checked ? mCheckedImage : null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (mBorderStyle == BorderStyle.None)
                return;
            using (Pen pen = new Pen(mBorderColor))
            {
                e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            }
        }
    }

    /// <summary>
    /// A progress bar; the colour, segment and waiting-animation settings are kept only.
    /// </summary>
    public class ProgressBarAdv : ProgressBar, ISupportInitialize
    {
        public Color[] BackMultipleColors { get; set; }
        public Color[] MultipleColors { get; set; }
        public bool BackSegments { get; set; }
        public bool CustomWaitingRender { get; set; }
        public string CustomText { get; set; }
        public Image ForegroundImage { get; set; }
        public int SegmentWidth { get; set; }
        public int WaitingGradientWidth { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>
    /// A track bar made with its range, stepped by SmallIncrease and SmallDecrease.
    /// </summary>
    public class TrackBarEx : TrackBar
    {
        public TrackBarEx(int inMinimum, int inMaximum)
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetRange(inMinimum, inMaximum);
        }

        public Color ButtonColor { get; set; }
        public Color TrackBarGradientStart { get; set; }
        public Color TrackBarGradientEnd { get; set; }
        public int TimerInterval { get; set; }
        public string ThemeName { get; set; }
        public Size BeforeTouchSize { get; set; }

        public void SmallIncrease()
        {
            Value = Math.Min(Maximum, Value + SmallChange);
        }

        public void SmallDecrease()
        {
            Value = Math.Max(Minimum, Value - SmallChange);
        }
    }

    /// <summary>
    /// A tab control; with FocusOnTabClick off, clicking a tab leaves the focus where it was.
    /// </summary>
    public class TabControlAdv : TabControl, ISupportInitialize
    {
        private bool mFocusOnTabClick = true;

        public Size BeforeTouchSize { get; set; }

        public bool FocusOnTabClick
        {
            get { return mFocusOnTabClick; }
            set { mFocusOnTabClick = value; SetStyle(ControlStyles.Selectable, value); }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>
    /// A tab page; its image settings and close button are kept only (the tab control's
    /// ImageList and the page's ImageIndex give the tab's image).
    /// </summary>
    public class TabPageAdv : TabPage
    {
        public Image Image { get; set; }
        public Size ImageSize { get; set; }
        public bool ShowCloseButton { get; set; }
        public bool ThemesEnabled { get; set; }
    }

    /// <summary>
    /// A check box hosted on a tool strip.
    /// </summary>
    public class ToolStripCheckBox : ToolStripControlHost
    {
        public ToolStripCheckBox()
            : base(new CheckBox { AutoSize = true })
        {
        }

        public bool Checked => ((CheckBox)Control).Checked;
    }

    /// <summary>
    /// A label (the gradient background of the library is not drawn).
    /// </summary>
    public class GradientLabel : Label
    {
    }
}
