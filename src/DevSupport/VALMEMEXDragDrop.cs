/*
 * Provides drag-and-drop helpers for passing an owner reference between WinForms controls. A form
 * keeps the object returned by MouseDown, passes it to MouseMoved to decide when the pointer has
 * moved far enough to start a drag, and replaces it with the result of MouseUp. An instance
 * carries the owner type and key as the drag payload. SetEffect checks a drop target's
 * DragEventArgs against an expected owner and picks Copy, Link or Move from the modifier keys.
 */
namespace HQ.DevSupport
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    
    internal class VALMEMEXDragDrop
    {
        /// <summary>
        /// Records where a left-button press started; Valid is cleared on release.
        /// </summary>
        public class DDPosData
        {
            public bool Valid { get ; set ; }
            public Point Start {get ; set ; }
        }

        public PrimaryKey.EOwner Owner { get ; private set; }
        public PrimaryKey OwnerKey { get ; private set; }
        public object Sender { get; private set; }

        public VALMEMEXDragDrop(object inSender, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
        {
            this.Sender = inSender;
            this.Owner = inOwner;
            this.OwnerKey = inOwnerKey;
        }

        public static object MouseDown(MouseEventArgs e)
        {
            // Returns null for any press without the left button, so MouseMoved then never starts
            // a drag.
            if ((e.Button & MouseButtons.Left) == 0) return null;

            var data = new DDPosData();
            data.Valid = true;
            data.Start = new Point(e.X,e.Y);
            return data;
        }

        public static object MouseUp(object inData, System.Windows.Forms.MouseEventArgs e)
        {
            // Releasing another button keeps the current state. A left release returns null for
            // the caller to store.
            if ((e.Button & MouseButtons.Left) == 0) return inData;
            var data = inData as DDPosData;
            if (data == null) return null;
            data.Valid = false;
            return null;
        }

        public static bool MouseMoved(object inData, System.Windows.Forms.MouseEventArgs e)
        {
            if (inData == null) return false;
            if ((e.Button & MouseButtons.Left) == 0) return false;
            var data = inData as DDPosData;
            if (data == null) return false;
            if (data.Valid == false) return false;

            var sizeDrag = SystemInformation.DragSize;
            // Both axes must move by at least the system drag size. With a 4 by 4 DragSize, moving
            // from (10,10) to (20,11) starts nothing, because Y moved only 1.
            if (Math.Abs(data.Start.X - e.X) < sizeDrag.Width) return false;
            if (Math.Abs(data.Start.Y - e.Y) < sizeDrag.Height) return false;
            return true;
        }

        public static VALMEMEXDragDrop SetEffect(DragEventArgs e, PrimaryKey.EOwner inOwner, bool inAllowNullKey)
        {
            // Rejects a payload of another type or owner, or one with no key unless inAllowNullKey
            // is set. In those cases the effect is None and the result is null.
            var data = e.Data.GetDataPresent(typeof(VALMEMEXDragDrop)) ? e.Data.GetData(typeof(VALMEMEXDragDrop)) as VALMEMEXDragDrop : null;
            if ((data == null) || (data.Owner != inOwner) || ((data.OwnerKey == null) && !inAllowNullKey))
            {
                e.Effect = DragDropEffects.None;
                return null;
            }

            // The checks run in order and the first match wins. When Copy is allowed, Ctrl+Alt
            // gives Copy from this branch; it gives Link only when Copy is not allowed. If no
            // branch matches, e.Effect keeps whatever value it already had.
            if ((e.AllowedEffect & DragDropEffects.Copy) != 0 && ((e.KeyState & 8) == 8)) // CTRL KEY
            {
                e.Effect = DragDropEffects.Copy;
            }

            else if ((e.AllowedEffect & DragDropEffects.Link) != 0 && ((e.KeyState & (8 + 32)) == (8 + 32))) // CTRL + ALT KEYS
            {
                e.Effect = DragDropEffects.Link;
            }
            else if ((e.AllowedEffect & DragDropEffects.Link) != 0 && ((e.KeyState & 32) == 32)) // ALT KEY
            {
                e.Effect = DragDropEffects.Link;
            }

            else if ((e.AllowedEffect & DragDropEffects.Move) != 0 && ((e.KeyState & 4) == 4)) // SHIFT KEY
            {
                e.Effect = DragDropEffects.Move;
            }

            else if ((e.AllowedEffect & DragDropEffects.Move) != 0 ) // DEFAULT
            {
                e.Effect = DragDropEffects.Move;
            }

            return data;
        }
    }
}
