/*
 * Drives the annotation dialogs the way a user would, but through reflection: private controls are
 * filled, the private save handler is invoked as a click would invoke it, and the list dialog's
 * private ListView is read back. Each test makes its own annotation types and owner records, with
 * random name suffixes, through an administrator session from the shared TestDatabase fixture, so
 * rows left by other tests in the same database do not disturb the single-item assertions. Insert
 * runs the given SQL with name/value pairs, and Annotate and Listed each open and dispose one
 * dialog.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HQ.Annotations;
using Xunit;

namespace HQ.Tests.Documents
{
    /// <summary>
    /// J168 (annotations): notes kept on a record with EditAnnotation and listed by
    /// EditAnnotations; a badge also shows the shared notes of its employee's other badges.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class AnnotationTests
    {
        private readonly TestDatabase mDb;

        public AnnotationTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// GetField returns null for a name that is not a private instance field, so a renamed
        /// control fails here with a NullReferenceException, not with an assertion.
        /// </summary>
        private static T Field<T>(object inForm, string inName)
        {
            return (T)inForm.GetType().GetField(inName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(inForm);
        }

        /// <summary>
        /// Parameters come as name/value pairs; an odd count throws at inParms[i + 1]. The key that
        /// Run gives back for inTable is returned to the caller.
        /// </summary>
        private static PrimaryKey Insert(ConnMgr inConnMgr, string inSql, string inTable, params object[] inParms)
        {
            NonQuery nq = new NonQuery(inConnMgr, inSql);
            for (int i = 0; i < inParms.Length; i += 2)
            {
                // The pattern match sends PrimaryKey values to the PrimaryKey overload; typed as
                // object they would go to the other overload.
                if (inParms[i + 1] is PrimaryKey key)
                    nq.AddInputParameter((string)inParms[i], key);
                else
                    nq.AddInputParameter((string)inParms[i], inParms[i + 1]);
            }
            PrimaryKey newKey = nq.Run(inTable);
            nq.Close();
            return newKey;
        }

        private static void Annotate(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, string inType, string inComments)
        {
            using (EditAnnotation dlg = new EditAnnotation(inConnMgr, inOwner, inOwnerKey))
            {
                ComboBox types = Field<ComboBox>(dlg, "cb_Type");
                // Single throws unless exactly one listed type has this text, which is why every
                // test's type names carry a GUID suffix.
                types.SelectedItem = types.Items.Cast<PKListItem>().Single(i => i.Text == inType);
                Field<TextBox>(dlg, "t_Comments").Text = inComments;
                // Null sender and empty EventArgs are what the handler gets here in place of a
                // real click.
                dlg.GetType().GetMethod("b_Save_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dlg, new object[] { null, EventArgs.Empty });
            }
        }

        private static ListViewItem[] Listed(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
        {
            using (EditAnnotations dlg = new EditAnnotations(inConnMgr, inOwner, inOwnerKey))
            {
                // ToArray runs inside the using, so the items are collected before the dialog is
                // disposed.
                return Field<ListView>(dlg, "lv_Annotations").Items.Cast<ListViewItem>().ToArray();
            }
        }

        [Fact]
        public void SavedAnnotationIsListedForItsRecord()
        {
            ConnMgr connMgr = mDb.AdminSession();
            // Six hex digits of a new GUID give a name no other test in the shared database uses.
            string type = "Note " + Guid.NewGuid().ToString("N").Substring(0, 6);
            Insert(connMgr, "INSERT annotation_types SET Name=@Name", "annotation_types", "@Name", type);
            PrimaryKey client = Insert(connMgr, "INSERT clients SET Name=@Name", "clients", "@Name", "Annotated Co");

            Annotate(connMgr, PrimaryKey.EOwner.eClient, client, type, "Call before visiting");

            // The client was just created, so its one annotation must be the only item listed.
            ListViewItem item = Assert.Single(Listed(connMgr, PrimaryKey.EOwner.eClient, client));
            Assert.Equal(type, item.SubItems[1].Text);
            Assert.Equal("Call before visiting", item.SubItems[2].Text);
            // The item's own text is the date column and starts with today's short date; sub-items
            // 1 and 2 hold the type and the comments.
            Assert.StartsWith(DateTime.Today.ToShortDateString(), item.Text);
        }

        /// <summary>
        /// Annotation types flagged shared travel to the employee's other badges (grey, not the
        /// badge's own); unshared ones stay on their badge.
        /// </summary>
        [Fact]
        public void BadgeShowsSharedNotesOfTheEmployeesOtherBadges()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string shared = "Shared " + Guid.NewGuid().ToString("N").Substring(0, 6);
            string own = "Own " + Guid.NewGuid().ToString("N").Substring(0, 6);
            // The shared type stores the eShared flag as an int; the own type below stores 0, no
            // flags.
            Insert(connMgr, "INSERT annotation_types SET Name=@Name, Options=@Options", "annotation_types", "@Name", shared, "@Options", (int)Annotation.EOptions.eShared);
            Insert(connMgr, "INSERT annotation_types SET Name=@Name, Options=@Options", "annotation_types", "@Name", own, "@Options", 0);
            PrimaryKey emp = Insert(connMgr, "INSERT employees SET FirstName=@F, LastName=@L", "employees", "@F", "Bea", "@L", "Badger");
            // Both badges point at the same employee, which is what lets a shared note travel from
            // one to the other.
            PrimaryKey badge1 = Insert(connMgr, "INSERT badges SET FK_Employees=@E, BadgeNum=@N", "badges", "@E", emp, "@N", "B-1");
            PrimaryKey badge2 = Insert(connMgr, "INSERT badges SET FK_Employees=@E, BadgeNum=@N", "badges", "@E", emp, "@N", "B-2");

            Annotate(connMgr, PrimaryKey.EOwner.eBadge, badge1, shared, "Escort required");
            Annotate(connMgr, PrimaryKey.EOwner.eBadge, badge1, own, "Lost once");

            // badge2 has no notes of its own, so only the shared note from badge1 may show.
            ListViewItem[] onOther = Listed(connMgr, PrimaryKey.EOwner.eBadge, badge2);
            ListViewItem item = Assert.Single(onOther);
            Assert.Equal("Escort required", item.SubItems[2].Text);
            // The list's items are Annotation objects; IsDirect is false for a note that belongs
            // to another record.
            Assert.False(((Annotation)item).IsDirect);
            Assert.Equal(System.Drawing.Color.Gray, item.ForeColor);

            // badge1 shows both of its own notes, the shared one and the unshared one.
            Assert.Equal(2, Listed(connMgr, PrimaryKey.EOwner.eBadge, badge1).Length);
        }
    }
}
