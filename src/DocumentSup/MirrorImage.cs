using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.DocumentSup
{
  //============================================================================
  /// <summary>
  /// Manages a mirror image of an EditablePictureBox. Image and PageElements are the same
  /// except that no UI elements are present. The mirror will track the original so that
  /// changes to the original are applied to the mirror.
  /// </summary>
  internal class MirrorImage : PictureBox
  {
    //--------------------------------------------------------------------------
    public List<PageElement> mElements;

    //--------------------------------------------------------------------------
    public MirrorImage(EditablePictureBox inView)
    {
      // Elements are shared with the view, not copied, so changes made through the view show up
      // here when the mirror repaints.
      mElements = new List<PageElement>();
      mView = inView;
      // Register paint handler
      mView.Paint += new PaintEventHandler(this.InView_Paint);
      // Register notifications
      mView.NotifyNewImage += new EditablePictureBox.NewImageHandler(this.MView_NotifyNewImage);
      // These handlers must be attached before InitialNotifications, or the current image and
      // elements would never reach the mirror.
      mView.NotifyNewElement += new EditablePictureBox.NewElementHandler(this.MView_NotifyNewElement);
      mView.NotifyRemoveElement += new EditablePictureBox.RemoveElementHandler(this.MView_NotifyRemoveElement);
      mView.NotifyElementChanged += new EditablePictureBox.ElementChangedHandler(this.MView_NotifyElementChanged);
      // Do initial notifications
      mView.InitialNotifications();
    }//MirrorImage()
    //--------------------------------------------------------------------------
    private void MView_NotifyElementChanged(PageElement e)
    {
      // Invalidate only schedules a repaint; the direct paint below shows the change at once.
      Invalidate(e.ControlArea);
      // Get graphics
      PaintEventArgs pea = new PaintEventArgs(CreateGraphics(), e.ControlArea);
      // PaintMirror draws with no UI decorations, so the mirror stays a plain copy.
      e.PaintMirror(pea);
    }//MView_NotifyElementChanged()
    //--------------------------------------------------------------------------
    /// <summary>
    /// Called when an element is removed from the InView
    /// </summary>
    /// <param name="e"></param>
    private void MView_NotifyRemoveElement(PageElement e)
    {
      // Does nothing if the element was never added.
      mElements.Remove(e);
    }//MView_NotifyRemoveElement()
    //--------------------------------------------------------------------------
    /// <summary>
    /// Called when an element is added to the InView
    /// </summary>
    private void MView_NotifyNewElement(PageElement e)
    {
      mElements.Add(e);
    }//MView_NotifyNewElement
    //--------------------------------------------------------------------------
    /// <summary>
    /// Called when a new background image is assigned to the InView
    /// </summary>
    private void MView_NotifyNewImage(Image b)
    {
      // Elements belong to a single image, so the old ones are dropped when the image is replaced.
      base.Image = b;
      // Delete any elements for new image
      mElements.Clear();
    }//MView_NotifyNewImage()
    //--------------------------------------------------------------------------
    /// <summary>
    /// Called when the InView repaints itself.  We don't have anything to do,
    /// but we refresh so that any changes are immediately
    /// displayed after the input event.
    /// </summary>
    private void InView_Paint(object sender, PaintEventArgs e)
    {
      // Refresh paints right away, keeping the mirror in step after each repaint of the view.
      this.Refresh();
    }//InView_Paint()
    //--------------------------------------------------------------------------
    protected override void OnPaint(PaintEventArgs pe)
    {
      // The base class draws the background image first, and the elements are drawn over it in the
      // order they were added.
      base.OnPaint(pe);
      // Paint elements
      foreach (PageElement element in mElements)
      {
        element.PaintMirror(pe);
      }
    }//OnPaint()
    //--------------------------------------------------------------------------
    /// <summary>
    /// The EditablePictureBox that is the object of our scrutiny
    /// </summary>
    protected EditablePictureBox mView;

  }//MirrorImage
}
