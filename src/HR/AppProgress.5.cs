/*
 * Handles the vacancy/applicant form's button and menu events: mapping sites or applicants,
 * editing, splitting and deleting vacancies, setting the assign/disqualify button states, and
 * choosing division overrides that filter applicant matching. Vacancies sit in tv_Vacancies as a
 * tree of site, post and vacancy nodes, and applicants are items in lv_Applicants. Vacancy changes
 * are written through NonQuery and then shown either by reloading the tree with LoadVacancies or
 * by removing nodes directly. The override keys in mDivOverrides count only while c_OverideDiv is
 * checked, and changing either checkbox re-runs MatchApplicants.
 */
using HQ.App;
using HQ.Scheduling;
using Division = HQ.App.Division;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid.Grouping;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace HQ.HR
{
	public partial class AppProgress : System.Windows.Forms.Form
	{
		#region Methods

		private void b_ShowSiteMap_Click(object sender, EventArgs e)
		{
			if (tv_Vacancies.SelectedNode == null)
				return;
			// The site comes from a vacancy's own site key, from a site node, or from a post
			// node's parent site; any other selection leaves it null and nothing is mapped.
			PrimaryKey sitekey = null;
			if (tv_Vacancies.SelectedNode is SVacancy)
				sitekey = ((SVacancy)tv_Vacancies.SelectedNode).mSiteKey;
			else if (tv_Vacancies.SelectedNode is SVacancySite)
				sitekey = ((SVacancySite)tv_Vacancies.SelectedNode).Key;
			else if (tv_Vacancies.SelectedNode is SVacancyPost && tv_Vacancies.SelectedNode.Parent != null && tv_Vacancies.SelectedNode.Parent is SVacancySite)
				sitekey = ((SVacancySite)tv_Vacancies.SelectedNode.Parent).Key;

			if (sitekey == null)
				return;

			Map map = MainForm.GetMap(mConnMgr);
			map.MapSite(sitekey);
		}

		private void b_ShowAppMap_Click(object sender, EventArgs e)
		{
			if (lv_Applicants.SelectedItems.Count == 0)
				return;

			Map map = MainForm.GetMap(mConnMgr);
			// All selected applicants are plotted on the one map instance.
			foreach (SApplicant app in lv_Applicants.SelectedItems)
			{
				map.MapEmployee(app.Key);
			}
		}


		private void c_IgnoreReqs_CheckedChanged(object sender, EventArgs e)
		{
			MatchApplicants();
		}

		private void mi_EditVacancy_Click(object sender, System.EventArgs e)
		{
			if (tv_Vacancies.SelectedNode == null)
				return;
			SVacancy vac = tv_Vacancies.SelectedNode as SVacancy;
			if (vac == null)
			{
				MessageBox.Show(this, "Please select a single vacancy to edit.", "Invalid Selection");
				return;
			}

			AddVacancy add = new AddVacancy(mConnMgr, vac.Key);
			if (add.ShowDialog(this) == DialogResult.Cancel)
				return;
			LoadVacancies();
		}
		
		private void mi_SplitVacancy_Click(object sender, System.EventArgs e)
		{
			if (tv_Vacancies.SelectedNode == null)
				return;
			SVacancy vac = tv_Vacancies.SelectedNode as SVacancy;
			if (vac == null)
			{
				MessageBox.Show(this, "Please select a single vacancy to split.", "Invalid Selection");
				return;
			}

			// The day picker starts with the vacancy's current days.
			ChooseDOW dlg = new ChooseDOW(vac.mDOW, vac.mDOW);
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return;

			Shift.EDOW all = dlg.GetDOW();
			// XOR then AND keeps the original days that were not chosen; for days A, B and C with
			// A and B chosen, all ^ mDOW is C and C & mDOW stays C, while any chosen day outside
			// the original is dropped from rest.
			Shift.EDOW rest = all ^ vac.mDOW;
			rest &= vac.mDOW;

			// Joins each date with its time of day, so a vacancy from a date at 08:00 becomes one
			// DateTime.
			DateTime startDT = vac.mStartDate.Date.Add(vac.mStartTime);
			DateTime? endDT = null;
			if (vac.mEndDate != null)
				endDT = ((DateTime)vac.mEndDate).Date.Add(vac.mEndTime);

			string q;
			// The new row copies the assignment, dates and comments but takes only the chosen
			// days.
			q = "INSERT sch_vacancies SET FK_Assignments=@FK_Assignments,StartDate=@StartDate, EndDate=@EndDate, Comments=@Comments, DOW=@DOW";

			NonQuery nq = new NonQuery(mConnMgr, q);
			nq.AddInputParameter("@FK_Assignments", vac.mAssignmentKey);
			nq.AddInputParameter("@StartDate", startDT);
			// With no end date a null is bound instead of endDT.
			if (vac.mEndDate == null)
				nq.AddInputParameter("@EndDate", (PrimaryKey)null);
			else
				nq.AddInputParameter("@EndDate", endDT);
			nq.AddInputParameter("@Comments", vac.mComments);
			nq.AddInputParameter("@DOW", (int)all);

			nq.Run();

			// The original row keeps only the unchosen days, which is zero when every day was
			// chosen.
			q = "UPDATE sch_vacancies SET DOW=@DOW WHERE " + PrimaryKey.WhereClause;
			nq.Reset(q);
			vac.Key.AddWhereParms(nq);
			nq.AddInputParameter("@DOW", (int)rest);
			nq.Run();

			nq.Close();
			LoadVacancies();
		}

		private void mi_DeleteVacancy_Click(object sender, EventArgs e)
		{
			TreeNode node = tv_Vacancies.SelectedNode;
			if (node == null)
				return;
			// Only an explicit Yes goes on; the default button is No.
			if (MessageBox.Show(this, "Are you sure that you want to delete these vacancies?  This cannot be undone.",  "Delete Vacancies?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
				return;

			SVacancy vac = null;
			SVacancyPost post = null;
			SVacancySite site = null;

			
			// The casts assume the site, post, vacancy nesting; a vacancy or post under any other
			// parent throws.
			if (node is SVacancy)
			{
				vac = (SVacancy) node;
				post = (SVacancyPost) vac.Parent;
				site = (SVacancySite)post.Parent;
			}
			else if (node is SVacancyPost)
			{
				post = (SVacancyPost)node;
				site = (SVacancySite)post.Parent;
			}
			else if (node is SVacancySite)
			{
				site = (SVacancySite)node;
			}

			if (vac != null)
			{
				DeleteVacancy(vac);
			}
			else if (post != null)
			{
				if (post.Nodes != null)
				{
					// The node list is copied because DeleteVacancy removes nodes from the
					// collection being looped over.
					foreach (SVacancy v in new ArrayList(post.Nodes))
					{
						DeleteVacancy(v);
					}
				}
				post.Remove();
			}
			else if (site != null)
			{
				if (site.Nodes != null)
				{
					foreach (SVacancyPost p in new ArrayList(site.Nodes))
					{
						if (p != null)
						{
							if (p.Nodes != null)
							{
								foreach (SVacancy v in new ArrayList(p.Nodes))
								{
									DeleteVacancy(v);
								}
							}
							p.Remove();
						}
					}
				}
				site.Remove();
			}

			
			// After a single vacancy is deleted, its post and then its site are removed once they
			// have no children left.
			if (post != null && post.Nodes != null && post.Nodes.Count == 0)
				post.Remove();
			if (site != null && site.Nodes != null && site.Nodes.Count == 0)
				site.Remove();

		}

		private void DeleteVacancy(SVacancy vac)
		{
			if (vac == null)
				return;
			// Deletes the scheduling row first, then the hrvacancies rows that point to it.
			string q = "DELETE FROM sch_vacancies WHERE " + PrimaryKey.WhereClause;
			NonQuery nq = new NonQuery(mConnMgr, q);
			vac.Key.AddWhereParms(nq);
			nq.Run();

			q = "DELETE FROM hrvacancies WHERE FK_SchVacancies=@FK_SchVacancies";
			nq.Reset(q);
			nq.AddInputParameter("@FK_SchVacancies", vac.Key);
			nq.Exec();
			nq.Close();

			if (vac.mAssigns != null)
			{
				// A snapshot is taken because detaching an assignment can change mAssigns; each
				// one is removed from both its applicant and its vacancy.
				foreach (SVacancyAssign assign in vac.mAssigns.ToArray())
				{
					if (assign.Applicant != null)
						assign.Applicant.Remove(assign);
					if (assign.Vacancy != null)
						assign.Vacancy.Remove(assign);
				}
			}

			vac.Remove();
		}

		private void lv_Applicants_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateAssignButton();
		}

		private void UpdateAssignButton()
		{
			// Text and state are reset first so a previous Unassign or Qualify label does not stay
			// on.
			b_Assign.Text = "Assign";
			b_Disqualify.Text = "Disqualify";
			b_Disqualify.Enabled = true;

			if (lv_Applicants.SelectedItems.Count == 0 || tv_Vacancies.SelectedNode == null)
			{
				b_Assign.Enabled = false;
				b_Disqualify.Enabled = false;
				return;
			}

			SVacancy vac = tv_Vacancies.SelectedNode as SVacancy;
			if (vac == null)
			{
				b_Assign.Enabled = false;
				b_Disqualify.Enabled = false;
				return;
			}
			
			// Only the first selected applicant decides the button states.
			SApplicant app = (SApplicant)lv_Applicants.SelectedItems[0];

			b_Assign.Enabled = true;
			// An applicant with no assignments can be assigned or disqualified under the default
			// labels.
			if (app.mAssigns == null || app.mAssigns.Count == 0)
			{
				b_Disqualify.Enabled = true;
				return;
			}

			// The first assignment to this vacancy decides: disqualified shows Qualify and
			// disables Assign, otherwise Assign reads Unassign; with no match the defaults stay.
			foreach (SVacancyAssign assign in app.mAssigns)
			{
				if (assign.Vacancy == vac)
				{
					if (assign.IsDisqualified)
					{
						b_Assign.Enabled = false;
						b_Disqualify.Text = "Qualify";
						b_Disqualify.Enabled = true;
						return;
					}
					else
					{
						b_Assign.Text = "Unassign";
						b_Assign.Enabled = true;
						b_Disqualify.Enabled = true;
						return;
					}
				}
			}
		}

		private void mi_Overrides_Click(object sender, System.EventArgs e)
		{
			DoOverrides();
		}

		private void mi_SelectGroups_Click(object sender, System.EventArgs e)
		{
			SelectGroups();
		}

		private void mi_VacancyList_Click(object sender, System.EventArgs e)
		{
			VacancyListing dlg = new VacancyListing(mConnMgr);
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return;
			LoadVacancies();
		}

		private bool HasDivisionOverride
		{
			get
			{
				// True only when overrides exist and the checkbox is ticked, so unticking turns
				// the filter off while keeping the list.
				return (mDivOverrides != null && mDivOverrides.Count > 0 && c_OverideDiv.Checked);
			}
		}

		private void c_OverideDiv_CheckedChanged(object sender, EventArgs e)
		{
			if (c_OverideDiv.Checked)
			{
				// Ticking with no overrides opens the picker instead, and it runs MatchApplicants
				// itself, so returning avoids a second match.
				if (mDivOverrides == null || mDivOverrides.Count == 0)
				{
					GetDivisionOverrides();
					return;
				}
			}

			MatchApplicants();
		}

		private void GetDivisionOverrides()
		{
			// Only divisions for the current user are offered, and those already in mDivOverrides
			// start checked.
			List<Division> divs = Division.LoadDivisionsForCurrentUser(mConnMgr);

			PKListDialog dlg = new PKListDialog("Division Overrides", "Select Divisions to show", true);
			dlg.Checkboxes = true;
			dlg.AddColumn("Division");
			foreach (Division d in divs)
			{
				PKListItem i = new PKListItem(d.Key, d.Name);
				bool selected = false;
				if (mDivOverrides != null)
				{
					foreach (PrimaryKey key in mDivOverrides)
					{
						if (key == d.Key)
						{
							selected = true;
							break;
						}
					}
				}
				dlg.AddRow(i, selected);
			}

			// Cancelling keeps the previous list; OK replaces it with the checked rows.
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				if (mDivOverrides == null)
					mDivOverrides = new List<PrimaryKey>();
				mDivOverrides.Clear();
				foreach (PKListItem i in dlg.GetSelection())
				{
					mDivOverrides.Add(i.Key);
				}
			}

			// With nothing chosen the box is unticked, which raises c_OverideDiv_CheckedChanged if
			// it was ticked and so may match once more before the call below.
			if (mDivOverrides == null || mDivOverrides.Count == 0)
				c_OverideDiv.Checked = false;

			MatchApplicants();
		}

		private void b_OverrideDiv_Click(object sender, EventArgs e)
		{
			GetDivisionOverrides();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components are released only on an explicit dispose, not from a finalizer.
			if( disposing )
			{
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion Methods
	}
}
