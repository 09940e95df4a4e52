/*
 * Shows one checklist as a row in a list by wrapping a DynamicChecklist and turning its status,
 * assigned user and due date into an image index, colors, a bold font, column texts, a tooltip and
 * a check mark. An item is built either from a DataRow, where the async factory awaits Update to
 * load the checklist from the given tables, or directly around a checklist that already exists.
 * Once the checklist is set, Update only refreshes it in place. UpdateItems reads that checklist,
 * so it must run after the checklist is set, and it raises UpdatingCheckState while it changes
 * Checked.
 */
using Microsoft.Extensions.Localization;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace HQ
{
    /// <summary>
    /// ChecklistItem is an item in a list for displaying Checklists
    /// </summary>
    public class DynamicChecklistItem : PKListItem
    {
        private ConnMgr mConnMgr;
        /// <summary>
        /// Shared by every item, so the bold font is made once rather than per row.
        /// </summary>
        private static Font sBoldFont;

        /// <summary>
        /// Awaits Update before returning, so the caller gets an item whose Checklist is already
        /// loaded and ready for UpdateItems.
        /// </summary>
        public static async Task<DynamicChecklistItem> CreateDynamicChecklistItem(ConnMgr inConnMgr, DataRow inRow, 
                                    DataTable inChecklistDT, DataTable inTempDT)
        {
            var i = new DynamicChecklistItem(inConnMgr, inRow);
            await i.Update(inRow, inChecklistDT, inTempDT);
            return i;
        }

        /// <summary>
        /// Nothing is loaded here; the base gets the checklist key and the indented name straight
        /// from the given checklist.
        /// </summary>
        public static DynamicChecklistItem CreateDynamicChecklistItem(ConnMgr inConnMgr, DynamicChecklist c)
        {
            return new DynamicChecklistItem(inConnMgr, c);
        }

        /// <summary>
        /// True only while UpdateItems sets Checked, so check-change handlers can tell that change
        /// from a user's click.
        /// </summary>
        public bool UpdatingCheckState { get; set; }

        public DynamicChecklist Checklist { get; private set; }

        /// <summary>
        /// Checklist stays null after this constructor until Update loads it.
        /// </summary>
        private DynamicChecklistItem(ConnMgr inConnMgr, DataRow inRow) : 
                                base(inRow)
        {
            mConnMgr = inConnMgr;
        }

        private DynamicChecklistItem(ConnMgr inConnMgr, DynamicChecklist c) : base(c.ChecklistKey, FormatNameForList(c))
        {
            mConnMgr = inConnMgr;
            this.Checklist = c;
        }

        /// <summary>
        /// The first call loads the checklist by this item's Key from the two tables; later calls
        /// only refresh the existing checklist from the row and ignore the tables.
        /// </summary>
        public async Task Update(DataRow inRow, DataTable inChecklistDT, DataTable inTempDT)
        {
            if (Checklist != null)
            {
                Checklist.Update(inRow);
            }
            else
                Checklist = await (DynamicChecklist.CreateDynamicChecklist(mConnMgr, this.Key, inChecklistDT, inTempDT));
        }

        public override void UpdateItems()
        {
            DynamicChecklist.EStatus iStatus = Checklist.Status;
            PrimaryKey responsibleKey = Checklist.AssignedUser;
            bool isMine = mConnMgr.UserKey == responsibleKey;
            
            if (Checklist.Template != null)
            {
                PrimaryKey.EOwner responsibleRole = Checklist.Template.ResponsibleParty;
            }

            Color backColor = Color.White;
            Color foreColor = Color.Black;
            // -1 means the row shows no image.
            int imageIndex = -1;
            switch (iStatus)
            {
                // An incomplete checklist assigned to the current user gets image 0, a yellow
                // background and a bold font; one assigned to someone else is drawn gray.
                case DynamicChecklist.EStatus.eIncomplete:
                    imageIndex = isMine ? 0 : -1;
                    backColor = isMine ? Color.Yellow : backColor;
                    foreColor = Checklist.AssignedUser != null && !isMine ? Color.Gray : foreColor;
                    if (isMine)
                    {
                        if (iStatus == DynamicChecklist.EStatus.eIncomplete ||
                            iStatus == DynamicChecklist.EStatus.eOnHold)
                        {
                            if (sBoldFont == null)
                            {
                                sBoldFont = new Font(Font, FontStyle.Bold);
                            }
                            base.Font = sBoldFont;
                        }
                    } 
                    break;
                case DynamicChecklist.EStatus.eComplete:
                    imageIndex = 1;
                    foreColor = Color.Gray;
                    break;
                case DynamicChecklist.EStatus.eFailed:
                    imageIndex = 2;
                    foreColor = Color.Gray;
                    break;
                case DynamicChecklist.EStatus.eCancelled:
                    imageIndex = 3;
                    foreColor = Color.LightGray;
                    break;
                case DynamicChecklist.EStatus.ePartial:
                    imageIndex = 4;
                    break;
                case DynamicChecklist.EStatus.eOnHold:
                    imageIndex = 5;
                    break;
                case DynamicChecklist.EStatus.eUnused:
                    imageIndex = 8;
                    foreColor = Color.LightGray;
                    break;
            }

            // For incomplete checklists the due date overrides the look: due yesterday gives image
            // 7 on pink; due in two days gives 2 - 2 = 0 days left, so image 6 in dark red; due in
            // three days changes nothing.
            if (Checklist.DueDate != null && iStatus == DynamicChecklist.EStatus.eIncomplete)
            {
                if (Checklist.DueDate.Value.Date < DateTime.Today)
                {
                    imageIndex = 7;
                    backColor = Color.LightPink;
                }
                else
                {
                    if (Checklist.DueDate.Value.Date.AddDays(-2) <= DateTime.Today)
                    {
                        imageIndex = 6;
                        foreColor = Color.DarkRed;
                    }
                }
            }

            base.ForeColor = foreColor;
            base.BackColor = backColor;
            base.ImageIndex = imageIndex;

            string name = FormatNameForList();
            // Columns are a star for the current user's checklists, the indented name, the short
            // due date or empty, and the comments or empty.
            string[] strings = { isMine ? "*" : "", name, Checklist.DueDate == null ? "" : Checklist.DueDate.Value.ToShortDateString(), Checklist.Comments == null ? "" : Checklist.Comments };
            SetItems(strings);

            if (Checklist.Template != null)
            {
                ToolTipText = Checklist.Template.Descr;
            }
            UpdatingCheckState = true;
            switch (Checklist.Status)
            {
                case DynamicChecklist.EStatus.eIncomplete:
                    Checked = false;
                    break;
                case DynamicChecklist.EStatus.eComplete:
                    Checked = true;
                    break;
                // Every status other than incomplete shows as checked, so failed, cancelled,
                // on-hold and unused rows are ticked too.
                default:
                    Checked = true;
                    break;
            }
            UpdatingCheckState = false;
        }

        public string FormatNameForList()
        {
            return FormatNameForList(Checklist);
        }


        /// <summary>
        /// Indents two spaces per link in the Dependent chain: a checklist whose Dependent has its
        /// own Dependent gets indent 2, so four spaces. A null checklist gives an empty name.
        /// </summary>
        public static string FormatNameForList(DynamicChecklist inCL)
        {
            if (inCL == null)
                return "";

            DynamicChecklist depChecklist = inCL;
            int indent = 0;
            while (depChecklist.Dependent != null)
            {
                indent++;
                depChecklist = depChecklist.Dependent;
            }

            string prefix = new string(' ', indent * 2);
            return prefix + inCL.Name;
        }
    }
}
