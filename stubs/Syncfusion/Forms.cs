// Stands for Syncfusion.Windows.Forms buttons (ButtonAdv, ColorPickerButton), a paid suite that
// no registry serves. ButtonAdv is a button that can stay pushed; ColorPickerButton opens the
// Windows Forms colour dialog.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms
{
    public enum ButtonAdvState
    {
        Normal,
        Pushed
    }

    /// <summary>
    /// A button; with PushButton set, each click toggles it between Normal and Pushed.
    /// </summary>
    public class ButtonAdv : Button
    {
        private ButtonAdvState mState = ButtonAdvState.Normal;

        public bool PushButton { get; set; }

        public ButtonAdvState State
        {
            get { return mState; }
            set
            {
                mState = value;
                FlatStyle = value == ButtonAdvState.Pushed ? FlatStyle.Flat : FlatStyle.Standard;
                BackColor = value == ButtonAdvState.Pushed ? SystemColors.ControlDark : SystemColors.Control;
                UseVisualStyleBackColor = value != ButtonAdvState.Pushed;
            }
        }

        protected override void OnClick(EventArgs e)
        {
            if (PushButton)
                State = State == ButtonAdvState.Pushed ? ButtonAdvState.Normal : ButtonAdvState.Pushed;
            base.OnClick(e);
        }
    }

    [Flags]
    public enum ColorUIGroups
    {
        UserColors = 1
    }

    /// <summary>
    /// The colour choice of a ColorPickerButton.
    /// </summary>
    public class ColorUIControl
    {
        public bool ShowUserSelectionColors { get; set; }
        public ColorUIGroups ColorGroups { get; set; }
        public Color SelectedColor { get; set; }
    }

    /// <summary>
    /// A button that lets the user pick a colour and raises ColorSelected when one is chosen.
    /// </summary>
    public class ColorPickerButton : Button
    {
        public ColorUIControl ColorUI { get; } = new ColorUIControl();

        public Size ColorUISize { get; set; }

        public Color SelectedColor => ColorUI.SelectedColor;

        public event EventHandler ColorSelected;

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            using (ColorDialog dlg = new ColorDialog { Color = ColorUI.SelectedColor, FullOpen = ColorUI.ShowUserSelectionColors })
            {
                if (dlg.ShowDialog(FindForm()) != DialogResult.OK)
                    return;
                ColorUI.SelectedColor = dlg.Color;
            }
            ColorSelected?.Invoke(this, EventArgs.Empty);
        }
    }
}
