using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;

namespace HQ.DocumentSup
{
    /// <summary>
    /// One item of a signature section (a row of sig_templateitems): a place on a page of the
    /// form, in PDF points, and what goes there. Signatures, initials, text and choices are asked
    /// of the signer through GetSignature; dates and owner data are filled in by themselves. When
    /// the section commits, each item draws its value into the document.
    /// </summary>
    public class SigItem
    {
        /// <summary>
        /// Stored in sig_templateitems.ItemType.
        /// </summary>
        public enum EItemType
        {
            eUnknown = 0,
            eSignature = 1,
            eInitials = 2,
            eText = 3,
            eOptions = 4,
            eDate = 5,
            eData = 6,
            eGrid = 99
        }

        /// <summary>
        /// Stored in sig_templateitems.Flags.
        /// </summary>
        [Flags]
        public enum EFlags
        {
            eNone = 0,
            eSingleSelection = 1,
            eVerticalDisplay = 2
        }

        /// <summary>
        /// What the signer is asked for and what they gave: a tablet image, a text, and/or a set of
        /// choices. GetSignature reads it, fills it and assigns it back.
        /// </summary>
        public class ItemData
        {
            public class SOption
            {
                public string Title { get; set; }
                public bool Selected { get; set; }
            }

            public bool UseTablet { get; set; }
            public Image Image { get; set; }
            public string Text { get; set; }
            public List<SOption> Options { get; set; }
            public bool SingleSelection { get; set; }
            public bool VerticalDisplay { get; set; }
        }

        protected SigDocumentSection mSection;
        protected ItemData mData;

        public EItemType Type { get; protected set; }
        public int Page { get; protected set; }
        public RectangleF Location { get; protected set; }
        public string DataSource { get; protected set; }
        public bool IsComplete { get; protected set; }

        protected SigItem(SigDocumentSection inSection, EItemType inType, int inPage, RectangleF inLocation)
        {
            mSection = inSection;
            Type = inType;
            Page = inPage;
            Location = inLocation;
            mData = new ItemData();
        }

        public SigItem(SigDocumentSection inSection, DataRow inRow)
            : this(inSection, (EItemType)Convert.ToInt32(inRow["ItemType"]), Convert.ToInt32(inRow["Page"]),
                  new RectangleF(Convert.ToSingle(inRow["X"]), Convert.ToSingle(inRow["Y"]), Convert.ToSingle(inRow["Width"]), Convert.ToSingle(inRow["Height"])))
        {
            DataSource = inRow["DataSource"] as string;
            EFlags flags = inRow.IsNull("Flags") ? EFlags.eNone : (EFlags)Convert.ToInt32(inRow["Flags"]);
            switch (Type)
            {
                case EItemType.eSignature:
                case EItemType.eInitials:
                    mData.UseTablet = true;
                    break;
                case EItemType.eText:
                    mData.Text = "";
                    break;
                case EItemType.eOptions:
                    string options = inRow["Options"] as string ?? "";
                    mData.Options = options.Split('|').Where(o => o.Length > 0).Select(o => new ItemData.SOption { Title = o }).ToList();
                    mData.SingleSelection = flags.HasFlag(EFlags.eSingleSelection);
                    mData.VerticalDisplay = flags.HasFlag(EFlags.eVerticalDisplay);
                    break;
            }
        }

        /// <summary>
        /// Items the signer answers; the others fill themselves in.
        /// </summary>
        public bool NeedsInput => Type == EItemType.eSignature || Type == EItemType.eInitials || Type == EItemType.eText
            || (Type == EItemType.eOptions && mData.Options != null && mData.Options.Count > 0);

        /// <summary>
        /// Assigning the answer completes the item, and the section moves on to its next one.
        /// </summary>
        public ItemData Data
        {
            get { return mData; }
            set
            {
                mData = value;
                IsComplete = true;
                mSection.ItemComplete(this);
            }
        }

        /// <summary>
        /// Marks the item's place on the shown document while the signer answers it.
        /// </summary>
        public virtual void Prepare(SigDocument inDocument)
        {
            inDocument.Outline(Color.Red, Location, Page);
        }

        /// <summary>
        /// Draws the answer (or, for dates and data, the value) into the document.
        /// </summary>
        public virtual void Draw(SigDocument inDocument)
        {
            switch (Type)
            {
                case EItemType.eSignature:
                case EItemType.eInitials:
                    if (mData.Image != null)
                        inDocument.DrawTransparent(mData.Image, Location, Page);
                    break;
                case EItemType.eText:
                    if (!string.IsNullOrEmpty(mData.Text))
                        inDocument.Draw(mData.Text, Location, Page);
                    break;
                case EItemType.eOptions:
                    if (mData.Options != null && IsComplete)
                        inDocument.Draw(string.Join(", ", mData.Options.Where(o => o.Selected).Select(o => o.Title)), Location, Page);
                    break;
                case EItemType.eDate:
                    inDocument.Draw(DateTime.Today.ToShortDateString(), Location, Page);
                    break;
                case EItemType.eData:
                    string value = DataValue(inDocument);
                    if (!string.IsNullOrEmpty(value))
                        inDocument.Draw(value, Location, Page);
                    break;
            }
        }

        /// <summary>
        /// DataSource is a property path on the document, such as "Employee.LastName" or
        /// "Employee.HomeAddress.City"; a missing step gives null.
        /// </summary>
        public string DataValue(SigDocument inDocument)
        {
            if (string.IsNullOrEmpty(DataSource))
                return null;
            object value = inDocument;
            foreach (string step in DataSource.Split('.'))
            {
                if (value == null)
                    return null;
                PropertyInfo pi = value.GetType().GetProperty(step);
                if (pi == null)
                    return null;
                value = pi.GetValue(value);
            }
            if (value is DateTime dt)
                return dt.ToShortDateString();
            return value?.ToString();
        }
    }
}
