/*
 * Checks which rows PKListDialog reports as picked. The helper adds three division rows, passing
 * true for the second and third. One test reads the picks after OK is pressed in a shown dialog,
 * and the other after the checkboxes are changed.
 */
using System.Windows.Forms;
using HQ;
using Xunit;

namespace HQ.Tests.Views
{
    public class PKListDialogTests
    {
        private static PKListDialog Dialog()
        {
            PKListDialog d = new PKListDialog("Select Division", "Select a division:", true);
            d.AddColumn("Division", 200);
            d.AddRow(new PKListItem(new PrimaryKey(1L, PrimaryKey.EOwner.eDivision), "North"));
            // Rows 2 and 3 are added with true, and they come back as the picks.
            d.AddRow(new PKListItem(new PrimaryKey(2L, PrimaryKey.EOwner.eDivision), "South"), true);
            d.AddRow(new PKListItem(new PrimaryKey(3L, PrimaryKey.EOwner.eDivision), "West"), true);
            return d;
        }

        [Fact]
        public void ShowDialog_OK_GivesThePickedRows()
        {
            using (PKListDialog d = Dialog())
            {
                // The user presses OK once the dialog is up.
                d.Shown += (s, e) => d.BeginInvoke(new MethodInvoker(() => ((IButtonControl)d.AcceptButton).PerformClick()));

                // ShowDialog blocks until the queued click closes it. BeginInvoke delays that
                // click until the modal message loop runs.
                Assert.Equal(DialogResult.OK, d.ShowDialog());
                Assert.Equal(new long[] { 2, 3 }, d.GetSelectionKeys().ConvertAll(k => k.Index));
                // Selection is the first picked row, and LVI is its list item.
                Assert.Equal(2L, d.Selection.Index);
                Assert.Equal("South", d.LVI.Text);
            }
        }

        [Fact]
        public void Checkboxes_TheCheckedRowsArePicked()
        {
            using (PKListDialog d = Dialog())
            {
                d.Checkboxes = true;
                d.GetAllItems()[0].Checked = true;
                d.GetAllItems()[2].Checked = false;

                // Checking row 1 and unchecking row 3 changes the picks from 2 and 3 to 1 and 2.
                Assert.Equal(new long[] { 1, 2 }, d.GetSelectionKeys().ConvertAll(k => k.Index));
            }
        }
    }
}
