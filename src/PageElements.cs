/*
 * Manages overlay elements placed on an EditablePictureBox, each with a rectangle, optional text
 * and a strip of WinForms controls (a Delete button, an Opaque checkbox and any added by
 * subclasses). Setup registers the element with its parent and adds its controls. Changing Size or
 * Location re-lays that strip, and the subclasses also move or resize their hosted editor
 * (TextBox, RichTextBox or DateTimePicker). The strip and editor are shown between BeginEdit and
 * EndEdit, and EndEdit copies the editor's value back into Text. Paint renders the element on
 * screen, while Draw renders its text to a Graphics or Syncfusion PdfGraphics at a scale factor,
 * calling EndEdit first so an open edit is committed.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Drawing;
using HQ.DocumentSup;
using System.Windows.Forms;
using Syncfusion.Pdf.Graphics;

namespace HQ;

internal class PageElement{

	#region vars

	/// <summary>
	/// Created lazily by GetDefaultFont; the constructor reads it, so SetDefaultFont affects only
	/// elements constructed afterwards.
	/// </summary>
	private static Font sFont;
	/// <summary>
	/// Shared by all elements and created once, at 7pt in the first constructed element's font
	/// family; later SetDefaultFont calls do not change it.
	/// </summary>
	protected static Font sBtnFont;
    #endregion

    #region properties
    public static Font GetDefaultFont(){
            return sFont ??= new Font(FontFamily.GenericSansSerif, 12f);
        }

    public static void SetDefaultFont(Font inFont) => sFont = inFont;

    public ToolElementBase Creator { get; set; }

    public string Text { get; set; }
    public string ID { get; set; } = "";
    protected ConnMgr mConnMgr;
    protected EditablePictureBox Parent { get; set; }
    private Size _Size;
    /// <summary>
    /// The setter calls SizeChanged on every assignment, even for an unchanged value, so the
    /// control strip and any editor follow each resize.
    /// </summary>
    public Size Size{
            get => _Size;
            set{
                _Size = value;
                SizeChanged();
            }
        }

    private Point _Location;
    public Point Location{
            get => _Location;
            set{
                _Location = value;
                LocationChanged();
            }
        }

    public Color BackColor { get; set; }
    public bool Opaque { get; set; }
    protected System.Windows.Forms.CheckBox OpaqueBtn { get; set; }
    public bool Focused { get; set; }

    public virtual bool Selectable => true;

    public Font Font { get; set; }

    #endregion

    protected PageElement(){
        Font = GetDefaultFont();
        sBtnFont ??= new Font(Font.FontFamily, 7f);
    }

    /// <summary>
    /// Parent must be assigned before AddButton and AddControl, because both add controls to
    /// Parent.Controls.
    /// </summary>
    public virtual void Setup(ConnMgr inConnMgr, EditablePictureBox inParent, Point inLocation, bool inFocus){
        mConnMgr = inConnMgr;
		Parent = inParent;
        Parent.Add(this);

        // The 200x25 default applies only when no width was set before Setup, so a size a subclass
        // measured beforehand is kept.
        if(Size.Width == 0)
            Size = new Size(200, 25);
	    Location = inLocation;
        BackColor = Color.FromArgb(128, Color.AliceBlue);

        AddButton(CTranslator.TranslateInternal("s_BtnDelete", "Delete", null),OnDelete);

        OpaqueBtn = new System.Windows.Forms.CheckBox{
                Text = HQ.DocumentSup.DocumentLocalization.s_Opaque,
                Font = sBtnFont
            };
        OpaqueBtn.Click += OnOpaque;
        AddControl(OpaqueBtn);

        if(inFocus)
            Focus();
    }

    /// <summary>
    /// Assumes the picture box sits directly in a Panel; the tuple is (vertical, horizontal) scroll
    /// values.
    /// </summary>
    protected (int,int) ScrollLocation{
            get{
                var vPanel = Parent.Parent as System.Windows.Forms.Panel;
                return (vPanel.VerticalScroll.Value,vPanel.HorizontalScroll.Value);
            }
            set{
                var vPanel = Parent.Parent as System.Windows.Forms.Panel;
                vPanel.VerticalScroll.Value = value.Item1;
                vPanel.HorizontalScroll.Value = value.Item2;
            }
        }

    /// <summary>
    /// The scroll position is read before and restored after the strip controls are removed, so the
    /// panel view stays where it was.
    /// </summary>
    protected virtual void OnDelete(object sender, EventArgs e){
        Parent.Remove(this);
            
        if(Controls != null){
            var vSL = ScrollLocation;
            Controls.ForEach(c => Parent.Controls.Remove(c));
            ScrollLocation = vSL;
        }
    }

    protected virtual void OnOpaque(object sender, EventArgs e) =>Opaque = OpaqueBtn.Checked;

    /// <summary>
    /// Grows the element rectangle by 5 pixels on each side; Location (10,20) with Size 200x25
    /// gives (5,15) with size 210x35.
    /// </summary>
    public virtual Rectangle ControlArea{
            get{
                var vRC = new Rectangle(Location,Size);
                vRC.Inflate(5,5);
                return vRC;
            }
        }

    public virtual void Focus() => Parent.Focus(this);

    public virtual void LoseFocus() => Parent.Focus(null);

    /// <summary>
    /// Null until the first AddControl call, which is why every method that uses it checks for null
    /// first.
    /// </summary>
    private List<System.Windows.Forms.Control> Controls;
	protected virtual void SizeChanged(){
        MoveControls();
    }

    protected virtual void LocationChanged(){
        MoveControls();
    }

    /// <summary>
    /// Lines the controls up left to right from the element's bottom-left corner with 5-pixel gaps;
    /// with Location (10,20) and height 25, a 75-pixel-wide button lands at (10,45) and the next
    /// control at (90,45).
    /// </summary>
    private void MoveControls(){
        if(Controls == null)
            return;

        var vX = Location.X;
        var vY = Location.Y + Size.Height;

        foreach(var c in Controls){
            c.Location = new Point(vX,vY);
            vX += c.Width + 5;
        }
    }

    public virtual bool IsEditLocked => false;
	public virtual void BeginEdit(){
        if(Controls == null)
            return;

        Controls.ForEach(c => c.Visible = true);
    }

    public virtual void EndEdit(){
        if(Controls == null)
            return;

        Controls.ForEach(c => c.Visible = false);
    }

    public virtual bool UseBackground { get; set; }
    /// <summary>
    /// Turns off the BackColor fill for this one Paint call and then restores the flag; an Opaque
    /// element still gets its white fill.
    /// </summary>
    public virtual void PaintMirror(System.Windows.Forms.PaintEventArgs pe){
        var vSaveUseBackground = UseBackground;
        UseBackground = false;
        Paint(pe);
        UseBackground = vSaveUseBackground;
    }

    /// <summary>
    /// Opaque takes precedence over UseBackground, and the text is wrapped inside the element
    /// rectangle.
    /// </summary>
    public virtual void Paint(System.Windows.Forms.PaintEventArgs e){
            
        if(Opaque)
            e.Graphics.FillRectangle(System.Drawing.Brushes.White,new RectangleF(Location.X,Location.Y,Size.Width,Size.Height));
        else if (UseBackground){
            var vBrush = new System.Drawing.SolidBrush(BackColor);
            e.Graphics.FillRectangle(vBrush,new RectangleF(Location.X,Location.Y,Size.Width,Size.Height));
            vBrush.Dispose();
        }

        if(Text != null){
            var vRc = new Rectangle(Location, Size);
            e.Graphics.DrawString(Text, Font, System.Drawing.Brushes.Black, vRc);
        }
    }

    protected System.Windows.Forms.Button AddButton(string inText, EventHandler inHandler){
        var vBtn = new System.Windows.Forms.Button();
        vBtn.Text = inText;
        vBtn.Font = sBtnFont;
        vBtn.Click += inHandler;
        AddControl(vBtn);

        return vBtn;
    }

    public virtual void RemoveControls(){
            if(Controls == null)
                return;

            Controls.ForEach(c => Parent.Controls.Remove(c));
            Controls.Clear();
        }

    protected void AddControl(System.Windows.Forms.Control b){
        Controls ??= new List<System.Windows.Forms.Control>();

        b.Visible = false;
        Controls.Add(b);
        MoveControls();
        Parent.Controls.Add(b);
    }

    /// <summary>
    /// EndEdit runs first so an open editor's value is committed into Text and the controls are
    /// hidden before output.
    /// </summary>
    internal virtual void Draw(System.Drawing.Graphics g, double inScaleFactor){
            EndEdit();
            Draw(Text,g,inScaleFactor);
        }

    /// <summary>
    /// Only the position is scaled; scale 2 moves Location (10,20) to (20,40), while the font size
    /// stays unscaled and the text is not clipped to Size.
    /// </summary>
    protected void Draw(string inText, System.Drawing.Graphics g, double inScaleFactor){
        g.DrawString(inText, Font, System.Drawing.Brushes.Black, new System.Drawing.Point((int)(Location.X * inScaleFactor), (int)(Location.Y * inScaleFactor)));
    }

    internal virtual void Draw(PdfGraphics g, double inScaleFactor){
        EndEdit();
        Draw(Text,g,inScaleFactor);
    }

    /// <summary>
    /// With null text nothing is drawn, not even the opaque rectangle.
    /// </summary>
    protected void Draw(string inText, PdfGraphics g, double inScaleFactor){
        if(inText == null)
            return;

        if(Opaque){
            var vWhite = PdfBrushes.White;
            g.DrawRectangle(vWhite,new RectangleF((int)(Location.X * inScaleFactor),(int)(Location.Y * inScaleFactor),(int)(Size.Width * inScaleFactor),(int)(Size.Height * inScaleFactor)));
        }
        
        // A new PDF font is built from the element's Font on each call.
        var vFont = new PdfTrueTypeFont(Font);
        g.DrawString(inText, vFont, PdfBrushes.Black, new Point((int)(Location.X * inScaleFactor), (int)(Location.Y * inScaleFactor)));
    }
}

/// <summary>
/// Cannot be selected, and on screen it always fills its rectangle with BackColor, ignoring Opaque,
/// UseBackground and Text.
/// </summary>
internal class HighlightElement : PageElement{
	public HighlightElement(){}
    public override bool Selectable => false;

    public override void Setup(ConnMgr inConnMgr, EditablePictureBox inParent, Point inLocation, bool inFocus){
        base.Setup(inConnMgr, inParent, inLocation, inFocus);
        // Runs after base.Setup so it replaces the AliceBlue colour set there.
        BackColor = Color.FromArgb(64, Color.Yellow);
    }
        
    public override void BeginEdit()=> base.BeginEdit();
    public override void EndEdit() => base.EndEdit();

    public override void Paint(System.Windows.Forms.PaintEventArgs e){
        var vBrush = new System.Drawing.SolidBrush(BackColor);
        e.Graphics.FillRectangle(vBrush,new RectangleF(Location.X,Location.Y,Size.Width,Size.Height));
        vBrush.Dispose();
    }
}

internal class TextElement : PageElement{
	public TextElement(){}

    System.Windows.Forms.TextBox mTextBox;
    /// <summary>
    /// The text is measured before base.Setup, so the 200x25 default is skipped; text 83.4 pixels
    /// wide with a font height of 19 gives 93x25.
    /// </summary>
    public override void Setup(ConnMgr inConnMgr, EditablePictureBox inParent, Point inLocation, bool inFocus){
        if(!string.IsNullOrEmpty(Text)){
            var vG = inParent.CreateGraphics();
            var vSize = vG.MeasureString(Text,Font);
            vG.Dispose();

            Size = new Size((int)vSize.Width + 10, Font.Height + 6);
        }
            
        base.Setup(inConnMgr, inParent, inLocation, inFocus);
        // The TextBox is created after base.Setup so it takes the final Size and Location; until
        // then the SizeChanged and LocationChanged overrides skip it through their null checks.
        mTextBox = new System.Windows.Forms.TextBox{
                Text = Text,
                Size = Size,
                Location = Location,
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Font = Font,
                Visible = false,
                Enabled = true,
                Multiline = true
            };

        inParent.Controls.Add(mTextBox);
        mTextBox.LostFocus += MTextBox_LostFocus;

        // Editing opens automatically only when Focused is already set and there is no text yet.
        if(Focused && string.IsNullOrEmpty(Text))
            BeginEdit();
    }

    protected override void SizeChanged(){
        if(mTextBox != null)
            mTextBox.Size = Size;

        base.SizeChanged();
    }

    protected override void LocationChanged(){
        if(mTextBox != null)
            mTextBox.Location = Location;

        base.LocationChanged();
    }

    /// <summary>
    /// The editor is not in the base control list, so it is removed here separately.
    /// </summary>
    protected override void OnDelete(object sender, EventArgs e){
        base.OnDelete(sender,e);
        Parent.Controls.Remove(mTextBox);
    }

    private void MTextBox_LostFocus(object sender, EventArgs e){
    }

    /// <summary>
    /// Reloads the box from Text each time, so the editor always starts from the committed value.
    /// </summary>
    public override void BeginEdit(){
        base.BeginEdit();
        mTextBox.Text = Text;
        mTextBox.Visible = true;
        mTextBox.BringToFront();
        mTextBox.Focus();
    }

    /// <summary>
    /// The Visible check makes extra EndEdit calls, such as those made by Draw, leave Text
    /// untouched when no edit is open.
    /// </summary>
    public override void EndEdit(){
        base.EndEdit();
        if(!mTextBox.Visible)
            return;
        Text = mTextBox.Text;
        mTextBox.Visible = false;
        mTextBox.SendToBack();
    }

    public override void Paint(System.Windows.Forms.PaintEventArgs e) =>base.Paint(e);
}

internal class RTFElement : PageElement{
	public RTFElement(){}
    System.Windows.Forms.RichTextBox mTextBox;
    /// <summary>
    /// Unlike TextElement it does not measure its text; an element placed at (0,0) is resized to
    /// the parent's size after the box exists, so the box is resized with it.
    /// </summary>
    public override void Setup(ConnMgr inConnMgr, EditablePictureBox inParent, Point inLocation, bool inFocus){
        base.Setup(inConnMgr, inParent, inLocation, inFocus);
        mTextBox = new System.Windows.Forms.RichTextBox{
            Text = Text,
            Size = Size,
            Location = Location,
            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
            Font = Font,
            Visible = false,
            Enabled = true
        };

        if(inLocation.X == 0 && inLocation.Y == 0)
            Size = inParent.Size;

        inParent.Controls.Add(mTextBox);
        mTextBox.LostFocus += MTextBox_LostFocus;

        if(Focused && string.IsNullOrEmpty(Text))
            BeginEdit();
    }

    /// <summary>
    /// Both properties read and write the RichTextBox directly and need Setup to have run; Text
    /// itself holds only the plain text.
    /// </summary>
    public string PlainText{get => mTextBox.Text; set => mTextBox.Text = value;}
    public string RichText{get => mTextBox.Rtf; set => mTextBox.Rtf = value;}

    protected override void SizeChanged(){
        if(mTextBox != null)
            mTextBox.Size = Size;

        base.SizeChanged();
    }

    protected override void LocationChanged(){
        if(mTextBox != null)
            mTextBox.Location = Location;

        base.LocationChanged();
    }

    protected override void OnDelete(object sender, EventArgs e){
        base.OnDelete(sender,e);
        Parent.Controls.Remove(mTextBox);
    }

    private void MTextBox_LostFocus(object sender, EventArgs e){
    }

    public override void BeginEdit(){
        base.BeginEdit();
        mTextBox.Text = Text;
        mTextBox.Visible = true;
        mTextBox.BringToFront();
        mTextBox.Focus();
    }

    public override void EndEdit(){
        base.EndEdit();
        if(!mTextBox.Visible)
            return;
        Text = mTextBox.Text;
        mTextBox.Visible = false;
        mTextBox.SendToBack();
    }

    public override void Paint(System.Windows.Forms.PaintEventArgs e) =>base.Paint(e);
}

internal class DateTimeElement : PageElement{

	/// <summary>
	/// mPicker is still null here, so Text starts as an empty string.
	/// </summary>
	public DateTimeElement(){
        UpdateText();
    }

	/// <summary>
	/// Gives an empty string while the picker is unchecked and the short date string otherwise.
	/// </summary>
	protected void UpdateText(){
        if (mPicker == null)
        {
            Text = "";
            return;
        }
        Text = mPicker.Checked ? mPicker.Value.ToShortDateString() : "";
    }

    /// <summary>
    /// Read in Setup, so a change affects only elements set up afterwards.
    /// </summary>
    public static bool UseCheckboxes { get; set; }

    private System.Windows.Forms.DateTimePicker mPicker;

    /// <summary>
    /// Needs Setup to have created the picker; setting it also refreshes Text.
    /// </summary>
    public bool Checked{
            get=>mPicker.Checked;
            set{
                mPicker.Checked = value;
                UpdateText();
            }
        }

    public override void Setup(ConnMgr inConnMgr, EditablePictureBox inParent, Point inLocation, bool inFocus){
        base.Setup(inConnMgr, inParent, inLocation, inFocus);
        mPicker = new System.Windows.Forms.DateTimePicker{
                Size = Size,
                Location = Location,
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Visible = false,
                Enabled = true,
                Value = DateTime.Now,
                ShowCheckBox = UseCheckboxes
            };

        inParent.Controls.Add(mPicker);
        // Without checkboxes Text is prefilled with today's date, so the automatic BeginEdit below
        // does not fire; with checkboxes Text stays empty and a focused element opens its picker.
        if(!UseCheckboxes)
            Text = DateTime.Now.ToShortDateString();

        if(Focused && string.IsNullOrEmpty(Text))
            BeginEdit();
    }

    protected override void SizeChanged(){
        if(mPicker != null)
            mPicker.Size = Size;

        base.SizeChanged();
    }

    protected override void LocationChanged(){
        if(mPicker != null)
            mPicker.Location = Location;

        base.LocationChanged();
    }

    protected override void OnDelete(object sender, EventArgs e){
        base.OnDelete(sender,e);
        Parent.Controls.Remove(mPicker);
    }

    public override void BeginEdit(){
        base.BeginEdit();
        mPicker.Visible = true;
        mPicker.BringToFront();
        mPicker.Focus();
    }

    /// <summary>
    /// Text is recomputed from the picker only if it was visible, so an element that was never
    /// edited keeps its current Text.
    /// </summary>
    public override void EndEdit(){
        base.EndEdit();
        if(!mPicker.Visible)
            return;
        UpdateText();
        mPicker.Visible = false;
        mPicker.SendToBack();
    }

    public override void Paint(System.Windows.Forms.PaintEventArgs e) => base.Paint(e);
}
