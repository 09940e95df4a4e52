using System;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
	///<summary>
	/// Tool Element
	/// whenever this is clicked on, puts up a type page element
	/// this is a base class for tool elements that are independent on data, and reaches out to the Type of PageElement
	///</summary>
	class ToolElement<T> : ToolElementBase
		where T : PageElement, new()
	{
		public ToolElement(ConnMgr inConnMgr, string inTitle, int inID, Panel inParent, Image inImage, EditablePictureBox inTarget, string inDefaultText = null)
			: base(inConnMgr, inTitle, inID, inParent, inImage, inTarget, inDefaultText)
		{
		}

		public override PageElement CreateElement(EditablePictureBox inTarget, Point inLocation)
		{
			// The creator is set first so templates can later record which tool made this element.
			var tT = new T { Creator = this };
		    var aTextElem = tT as TextElement;
            if (aTextElem != null)
            {
                // Text elements always get text, empty when the tool has no default; date elements
                // keep their own unless a default exists.
                aTextElem.Text = mDefText ?? "";
            }
            else
            {
				var aDateElem = tT as DateTimeElement;
				if (aDateElem != null && mDefText != null)
				{
					aDateElem.Text = mDefText;
				}
            }
			// Setup with focus true, so a new signature element opens its pad at once.
			tT.Setup(mConnMgr, inTarget, inLocation, true);
			return tT;
		}
	}
}
