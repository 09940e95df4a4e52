/*
 * Fills the employee list for the selected shift and colours each employee by the worst conflict
 * found. Also builds the division, client and contract drop-down menus that narrow the site list,
 * and lays out the schedule panel for each post of the selected site. The Divisions, Clients,
 * Contracts and Sites properties feed into one another, and each keeps only what matches the
 * divisions in view. The menu click handlers set mSelDivision, mSelClient or mSelContract, clear
 * the selections below them, then rebuild the lower menus and the site list. BuildPostsList resets
 * mSelectedShift, rebuilds the post controls and then refreshes the employees. The builders that
 * touch controls re-enter themselves on the UI thread through Invoke when called from another
 * thread.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using HQ.Scheduling;

namespace HQ;

public partial class Schedules : System.Windows.Forms.Form
{
    #region Employees

    /// <summary>
    /// Refresh the employee list so that their icons shows the flags correctly.
    /// </summary>
    private void DoDisplayEmployees()
    {
        if (lv_Employees.Items == null) return;
        // The list is cleared and the info panel refreshed before the site check, so the list is
        // left empty when no site is selected.
        lv_Employees.Items.Clear();
        ShowEmployeeInfo();
        Site site = this.GetSite;
        if (site == null)
            return;

        // The contract's Key is the one later passed to the contract authorization filter.
        Contract contract = site.GetAncestor<Contract>();
        // Requirement and restriction filters are checked against the site, or against the shift
        // when one is selected, whichever is narrower.
        HQ.Scheduling.SchedulingElement currentPost = site;
        Shift currentShift = null;
        if (mSelectedShift != null)
        {
            currentShift = mSelectedShift.Shift;
            currentPost = currentShift;
        }

        // The thresholds double in the two-week view. In the one-week view, hours above 32 warn,
        // above 38 are free time and above 40 are straight overtime.
        decimal minStraightHours = ((Use2Weeks) ? 80 : 40);
        decimal minFreeTimeHours = ((Use2Weeks) ? 76 : 38);
        decimal minOTHours = ((Use2Weeks) ? 64 : 32);
        // With no selected shift, both bounds are the current time. They are read only inside
        // branches that need a current shift, which exists only when mSelectedShift does.
        System.DateTime minStart = DateTime.Now, maxEnd = minStart;
        if (mSelectedShift != null)
        {
            minStart = mSelectedShift.RealStart;
            maxEnd = mSelectedShift.RealEnd;
        }
        // Proximity window of four hours on each side. For a shift from 08:00 to 16:00, other
        // shifts touching 04:00 to 20:00 count as close.
        System.DateTime startConflictPeriod = minStart.AddHours(-4);
        System.DateTime endConflictPeriod = maxEnd.AddHours(4);

        // BeginUpdate and EndUpdate around the loop keep the ListView from redrawing once per
        // added item.
        lv_Employees.BeginUpdate();
        foreach (Employee emp in mEmployees)
        {
            bool show = true;
            // Conflict level runs from 0 to 6 and is mapped to a colour when the item is added.
            // Most steps combine it through SetLevel, but the suspended and expired checks assign
            // it outright.
            int conflictLevel = 0;
            bool canProceed = emp.GetClassification == Employee.EClassification.eSchedulingStandIn;
            // The error list is cleared first so the messages added below describe only this pass.
            emp.ClearErrorList(false);

            // Each of these filters returns true to hide the employee. They all run even after one
            // has already hidden the employee.
            if (FilterOthers(emp, site.DivisionKey))
                show = false;

            if (FilterStandIns(emp, site.DivisionKey))
                show = false;

            if (FilterDivision(emp, site.DivisionKey, false))
                show = false;

            if (FilterRequirements(emp, currentPost, false, null))
                show = false;

            if (FilterRestrictions(emp, currentPost, false, null))
                show = false;

            if (FilterEmployeeBasedOnContractAuths(emp, contract.Key, false, null))
                show = false;

            if (FilterSuspendedRequirements(emp, currentPost, false, null))
                conflictLevel = 2;

            // Runs after the suspended check, so an employee with both suspended and expired
            // requirements ends at level 3.
            if (FilterExpiredRequirements(emp, currentPost, false, null))
                conflictLevel = 3;

            // An employee hired after the selected shift's date is hidden outright.
            if (mSelectedShift != null && emp.HireDate > mSelectedShift.StartDate.Date)
                show = false;


            // Filter by gender
            if (currentShift != null)
            {
                // Both sexes are allowed only when the shift has no assignments. Otherwise a
                // male-only assignment allows men, a female-only one allows women, and any
                // unrestricted assignment allows both and ends the scan. For example, a single
                // male-only assignment leaves canDoFemale false.
                bool canDoMale = (currentShift.Elements.Count == 0);
                bool canDoFemale = canDoMale;
                foreach (Assignment req in currentShift.Elements)
                {
                    if (req.MaleOnly)
                        canDoMale = true;
                    else if (req.FemaleOnly)
                        canDoFemale = true;
                    else
                    {
                        canDoMale = canDoFemale = true;
                        break;
                    }
                }
                // The gender mismatch only hides the employee and adds the message when the
                // eGender bit is set in mFilter.
                if (emp.Male && !canDoMale && ((mFilter & Schedules.EFilters.eGender) != 0))
                {
                    emp.AddError(HQ.Scheduling.SchedulingLocalization.s_ReqMale, true, true);
                    show = false;
                }
                if (emp.Female && !canDoFemale && ((mFilter & Schedules.EFilters.eGender) != 0))
                {
                    emp.AddError(HQ.Scheduling.SchedulingLocalization.s_ReqFemale, true, true);
                    show = false;
                }
            }

            // Flag employees that already have shifts
            if ((currentShift != null) && (emp.GetActualShifts != null))
            {
                foreach (ActualShift actual in emp.GetActualShifts)
                {
                    // Cancelled or unassigned occurrences never conflict.
                    if (actual.Cancelled || !actual.Assigned)
                        continue;
                    // The occurrence overlaps unless it is the same shift, ends before the
                    // selected start or starts after the selected end. For example, against 08:00
                    // to 16:00, an occurrence from 15:00 to 23:00 overlaps.
                    bool conflict = true;
                    if (currentShift.Key == actual.Shift.Key ||
                        actual.ScheduledEnd < minStart ||
                        actual.ScheduledStart > maxEnd)
                        conflict = false;
                    if (conflict)
                    {
                        if ((mFilter & Schedules.EFilters.eConflicts) != 0)
                            show = false;
                        bool sameEmp = (emp == actual.Employee && !actual.Cancelled);
                        // Level 4 (green) when the overlapping occurrence is this employee's own;
                        // otherwise level 3 (red). Either branch names the shift's owner or site
                        // in the message and breaks, so no later occurrence is examined.
                        conflictLevel = SetLevel(conflictLevel, sameEmp ? 4 : 3);
                        if (!sameEmp)
                        {
                            emp.AddError(HQ.Scheduling.SchedulingLocalization.s_Conflict + ": " + actual.Shift.Owner.Name, true, true);
                            break;
                        }
                        else
                        {
                            emp.AddError(HQ.Scheduling.SchedulingLocalization.s_Conflict + ": " + actual.Shift.GetAncestor<Site>().Name, true, true);
                            break;
                        }
                    }

                    // Second test: a different shift that does not overlap but falls inside the
                    // window of four hours on each side. For example, against 08:00 to 16:00, one
                    // from 18:00 to 22:00 sets level 2.
                    conflict = (currentShift.Key != actual.Shift.Key);
                    if (actual.ScheduledEnd < startConflictPeriod ||
                        actual.ScheduledStart > endConflictPeriod)
                        conflict = false;
                    if (conflict && !canProceed)
                    {
                        conflictLevel = SetLevel(conflictLevel, 2);
                        emp.AddError(HQ.Scheduling.SchedulingLocalization.s_ConflictPeriod, false, true);
                    }
                }
            }

            // Check availabilities
            if ((currentShift != null) && (emp.HasScheduleRestrictions()))
            {
                // Only employees with schedule restrictions are checked. Each occurrence of the
                // selected shift on the selected start date is tested, and the first unavailable
                // one sets level 3 and ends the scan.
                foreach (ActualShift actual in currentShift.ActualShifts)
                {
                    if (actual.ScheduledStart.Date != mSelectedShift.StartDate)
                        continue;

                    if (!emp.IsAvailable
                        (actual.StartDate,
                        actual.ScheduledStartTime,
                        actual.ScheduledEndTime))
                    {
                        // Unavailability hides the employee only when the eAvailability bit is
                        // set.
                        if ((mFilter & Schedules.EFilters.eAvailability) != 0)
                            show = false;
                        conflictLevel = SetLevel(conflictLevel, 3);
                        emp.AddError(HQ.Scheduling.SchedulingLocalization.s_ConflictAvailability, true, true);
                        break;
                    }
                }
            }

            // Check hire/term date
            if ((currentShift != null) && show)
            {
                foreach (ActualShift actual in currentShift.ActualShifts)
                {
                    if (actual.ScheduledStart.Date != mSelectedShift.StartDate)
                        continue;

                    if (emp.HireDate > actual.ScheduledStart)
                    {
                        show = false;
                        emp.AddError(HQ.Scheduling.SchedulingLocalization.s_ConflictApp, true, true);
                    }
                    else if ((emp.HasTermDate &&
                              emp.TermDate.Value <= actual.ScheduledEnd &&
                              ((emp.TermDate.Value > System.DateTime.Today) ||
                               (emp.CurStatus == Employee.EStatus.eInactive))))
                    {
                        show = false;
                        emp.AddError(HQ.Scheduling.SchedulingLocalization.s_ConflictTerminated, true, true);
                    }
                    if (!show)
                        break;
                }
            }

            // Check hours
            if (!canProceed)
            {
                // Hours already scheduled in the visible period, from mStartDate to mEndDate.
                decimal scheduledHours = emp.ComputeScheduledHours(mStartDate, mEndDate);

                // With the eOvertime filter set, the employee is hidden above the overtime
                // threshold or at or above emp.MaxHours when that is positive.
                if ((mFilter & Schedules.EFilters.eOvertime) != 0)
                {
                    if (scheduledHours > minOTHours)
                        show = false;
                    if ((emp.MaxHours > 0) &&
                        (scheduledHours >= emp.MaxHours))
                        show = false;
                }
                // The else-if chain keeps only the highest band reached. In the one-week view, 41
                // hours gives level 3, 39 gives level 2 and 35 gives level 1.
                if (scheduledHours > minStraightHours)
                {
                    conflictLevel = SetLevel(conflictLevel, 3);
                    emp.AddError(HQ.Scheduling.SchedulingLocalization.s_ConflictOT, true, true);
                }
                else if (scheduledHours > minFreeTimeHours)
                {
                    conflictLevel = SetLevel(conflictLevel, 2);
                    emp.AddError(HQ.Scheduling.SchedulingLocalization.s_ConflictFT, true, true);
                }
                else if (scheduledHours > minOTHours)
                {
                    conflictLevel = SetLevel(conflictLevel, 1);
                    emp.AddError(HQ.Scheduling.SchedulingLocalization.s_ConflictHours, false, true);
                }

                // A MaxHours of zero or less skips this check. The limit doubles in the two-week
                // view, so 30 becomes 60: 60 scheduled hours gives the at-maximum message and 61
                // the over-maximum one, both at level 3.
                if (emp.MaxHours > 0)
                {
                    int maxHours = emp.MaxHours;
                    if (Use2Weeks) maxHours *= 2;
                    if (scheduledHours > maxHours)
                    {
                        conflictLevel = SetLevel(conflictLevel, 3);
                        emp.AddError($"{HQ.Scheduling.SchedulingLocalization.s_ConflictOverMaxHours}({maxHours})", false, true);
                    }
                    else if (scheduledHours == maxHours)
                    {
                        conflictLevel = SetLevel(conflictLevel, 3);
                        emp.AddError($"{HQ.Scheduling.SchedulingLocalization.s_ConflictMaxHours}({maxHours})", false, true);
                    }
                }
            }

            // Always show the employees already assigned to the selected shift
            if (this.mSelectedShift != null)
            {
                // Overrides every earlier filter. An employee with an assigned occurrence of the
                // selected shift on the same weekday is always shown.
                foreach (ActualShift actualShift in this.mSelectedShift.Shift.ActualShifts)
                {
                    if ((actualShift.StartDate.DayOfWeek == mSelectedShift.DOW) &&
                        actualShift.Assigned &&
                        (actualShift.Employee == emp))
                    {
                        show = true;
                        break;
                    }
                }
            }

            // Filter by name
            if (!show && t_EmpNameFilter.Text.Length > 0)
            {
                if (emp.LastName.ToLower().Contains(t_EmpNameFilter.Text.ToLower()))
                    show = true;
                if (!show && emp.FirstName.ToLower().Contains(t_EmpNameFilter.Text.ToLower()))
                    show = true;
                if (show)
                    conflictLevel = 6;
            }

            // Add the employee if it passes everything
            if (show)
            {
                if (canProceed && conflictLevel < 5)
                    conflictLevel = 5;
                EmployeeListItem empLVI = new EmployeeListItem(emp);
                // Level 0 keeps the list's default colours. Level 2 uses a mid gray distinct from
                // level 1's DarkGray.
                switch (conflictLevel)
                {
                    case 1:
                        empLVI.ForeColor = System.Drawing.Color.DarkGray;
                        break;
                    case 2:
                        empLVI.ForeColor = System.Drawing.Color.FromArgb(127, 127, 127);
                        break;
                    case 3:
                        empLVI.ForeColor = System.Drawing.Color.Red;
                        break;
                    case 4:
                        empLVI.ForeColor = System.Drawing.Color.Green;
                        break;
                    case 5:
                        empLVI.ForeColor = System.Drawing.Color.Blue;
                        break;
                    case 6:
                        empLVI.BackColor = System.Drawing.Color.LightPink;
                        break;
                }
                lv_Employees.Items.Add(empLVI);
            }
        }
        lv_Employees.EndUpdate();
    }
    #endregion

    #region Divisions, Clients, Contracts, Sites

    /// <summary>
    /// Get the divisions that should be drawn up to the specified division
    /// </summary>
    protected System.Collections.ArrayList Divisions
    {
        // Returns an empty list when no divisions are loaded, and only the selected division when
        // one is chosen. Otherwise it returns every division that has clients, sorted with
        // ElementComp.
        get
        {
            System.Collections.ArrayList ret = new System.Collections.ArrayList();
            if (null == mDivisions)
                return ret;
            if (null != mSelDivision)
            {
                ret.Add(mSelDivision);
                return ret;
            }

            // Filter those without clients
            foreach (Division d in mDivisions)
            {
                if (d.Elements.Count > 0)
                    ret.Add(d);
            }
            ret.Sort(new ElementComp());
            return ret;
        }
    }
    private bool CheckDivision(PrimaryKey inDivKey, ArrayList inDivs)
    {
        // A null key never matches. Otherwise the key is compared with each division in the list
        // in turn.
        if (inDivKey == null)
            return false;
        foreach (Division d in inDivs)
        {
            if (d.Key == inDivKey)
                return true;
        }
        return false;
    }
    /// <summary>
    /// Adds the client only if no client with the same key is already present, which keeps the
    /// result free of duplicates.
    /// </summary>
    private void AddClientToList(Client c, ArrayList a)
    {
        foreach (Client e in a)
        {
            if (e.Key == c.Key)
                return;
        }
        a.Add(c);
    }

    /// <summary>
    /// Get the clients the should be drawn up to the specified client without duplicates
    /// </summary>
    protected System.Collections.ArrayList Clients
    {
        // A selected client is returned alone. Otherwise every loaded division is walked, not just
        // the visible ones, so a client whose contracts or sites belong to a visible division is
        // listed even when the client sits under another division. For example, a client under
        // division A with one site in division B is listed when B is selected.
        get
        {
            System.Collections.ArrayList ret = new System.Collections.ArrayList();
            if (null != this.mSelClient)
            {
                ret.Add(mSelClient);
                return ret;
            }
            if (null == this.mDivisions)
                return ret;

            System.Collections.ArrayList divs = this.Divisions;
            foreach (Division division in this.mDivisions)
            {
                // Divisions without clients are skipped.
                if (division.Elements.Count == 0)
                    continue;

                // Check if the division should be drawn
                if (CheckDivision(division.Key, divs))
                {
                    // Add all assigned clients
                    foreach (Client client in division.Elements)
                    {
                        if (client.Elements.Count > 0)
                            AddClientToList(client, ret);
                    }
                    continue;
                }

                // Otherwise add all clients that have assigned contracts
                foreach (Client client in division.Elements)
                {
                    if (client.Elements.Count == 0)
                        continue;
                    // Otherwise the client is added when its own division is visible, or when any
                    // contract that has sites, or any site of such a contract, is.
                    if (CheckDivision(client.DivisionKey, divs))
                    {
                        AddClientToList(client, ret);
                        continue;
                    }

                    foreach (Contract contract in client.Elements)
                    {
                        if (contract.Elements.Count == 0)
                            continue;
                        if (CheckDivision(contract.DivisionKey, divs))
                        {
                            AddClientToList(client, ret);
                            break;
                        }
                        bool split = false;
                        foreach (Site site in contract.Elements)
                        {
                            if (CheckDivision(site.DivisionKey, divs))
                            {
                                AddClientToList(client, ret);
                                split = true;
                                break;
                            }
                        }
                        // Once one site matches, the split flag ends the contract loop too, since
                        // the client is already added.
                        if (split)
                            break;
                    }
                }
            }
            ret.Sort(new ElementComp());
            return ret;
        }
    }

    /// <summary>
    /// Get the contracts that should be drawn up to the selected contract without duplicates
    /// </summary>
    protected System.Collections.ArrayList Contracts
    {
        // A selected contract is returned alone. Otherwise the contracts of the listed clients
        // that have sites are kept when the contract's division or any of its sites' divisions is
        // visible, with duplicates removed by key and the result sorted.
        get
        {
            System.Collections.ArrayList ret = new System.Collections.ArrayList();
            if (null != this.mSelContract)
            {
                ret.Add(this.mSelContract);
                return ret;
            }

            System.Collections.ArrayList divs = this.Divisions;
            System.Collections.ArrayList clients = this.Clients;
            foreach (Client client in clients)
            {
                foreach (Contract contract in client.Elements)
                {
                    // Filter those without sites
                    if (contract.Elements.Count == 0)
                        continue;

                    bool split = CheckDivision(contract.DivisionKey, divs);
                    if (!split)
                        foreach (Site site in contract.Elements)
                        {
                            if (CheckDivision(site.DivisionKey, divs))
                            {
                                split = true;
                                break;
                            }
                        }

                    if (split)
                    {
                        // Check if it is already in the list
                        bool found = false;
                        foreach (Contract c in ret)
                        {
                            if (c.Key == contract.Key)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                            ret.Add(contract);
                    }
                }
            }
            ret.Sort(new ElementComp());
            return ret;
        }
    }

    /// <summary>
    /// Get the sites that should be drawn up to the selected site
    /// </summary>
    protected System.Collections.ArrayList Sites
    {
        // Collects, from each contract in Contracts, the sites whose own division is visible.
        // Unlike the other properties, the result is not sorted. It is rebuilt on every read.
        get
        {
            System.Collections.ArrayList ret = new System.Collections.ArrayList();

            System.Collections.ArrayList contracts = this.Contracts;
            System.Collections.ArrayList divs = this.Divisions;
            foreach (Contract c in contracts)
            {
                foreach (Site site in c.Elements)
                {
                    if (CheckDivision(site.DivisionKey, divs))
                        ret.Add(site);
                }
            }
            return ret;
        }
    }

    protected Site GetSite
    {
        get
        {
            return mSelSite;
        }
    }

    protected Employee GetEmployee
    {
        get
        {
            // Returns null when nothing is selected; otherwise returns the employee of the first
            // selected row.
            if (this.lv_Employees.SelectedItems.Count == 0)
                return null;
            return ((EmployeeListItem)this.lv_Employees.SelectedItems[0]).Employee;
        }
    }

    #endregion

    #region Selection Control

    /// <summary>
    /// Unchecks every NORDADEXMenuItem; a non-negative index then checks that item, which must itself
    /// be a NORDADEXMenuItem.
    /// </summary>
    protected void UnCheckAll(ToolStripDropDownButton inButton, int inIndexToCheck)
    {
        // Separators and other non-NORDADEXMenuItem entries are skipped. Index 0 is the "all"
        // entry in every menu built here.
        foreach (System.Windows.Forms.ToolStripItem tsmi in inButton.DropDownItems)
        {
            if (tsmi is NORDADEXMenuItem)
            {
                ((NORDADEXMenuItem)tsmi).Checked = false;
            }
        }
        if (inIndexToCheck >= 0)
            ((NORDADEXMenuItem)inButton.DropDownItems[inIndexToCheck]).Checked = true;
    }

    /// <summary>
    /// Build the Divisions Drop-down menu
    /// </summary>
    protected void BuildDivisionsMenu(PrimaryKey inSelKey)
    {
        // Re-enters itself on the UI thread through Invoke when called from another thread.
        if (this.InvokeRequired)
        {
            this.Invoke(new GeneralCallback_Key(this.BuildDivisionsMenu), inSelKey);
            return;
        }
        try
        {
            // Each removed item is disposed before the menu is repopulated.
            while (b_Division.DropDownItems.Count > 0)
            {
                System.Windows.Forms.ToolStripItem tsmi = b_Division.DropDownItems[0];
                b_Division.DropDownItems.RemoveAt(0);
                tsmi.Dispose();
            }

            // The selection is cleared before Divisions is read, because that property returns
            // only the selected division while one is set. This makes the menu list all divisions.
            mSelDivision = null;

            NORDADEXMenuItem all;
            // The "all" entry has a null key and is checked unless a division's key matches
            // inSelKey, in which case that division becomes the selection. Any exception while
            // building the menu is swallowed.
            NORDADEXMenuItem miSel = all = new NORDADEXMenuItem(null, HQ.Scheduling.SchedulingLocalization.s_AllDivisions, OnClick_Divisions);
            b_Division.DropDownItems.Add(all);

            ToolStripSeparator sep = new ToolStripSeparator();
            b_Division.DropDownItems.Add(sep);

            foreach (Division d in this.Divisions)
            {
                NORDADEXMenuItem div = new NORDADEXMenuItem(d.Key, d.Name, OnClick_Divisions);
                b_Division.DropDownItems.Add(div);
                if (d.Key == inSelKey)
                {
                    miSel = div;
                    this.mSelDivision = d;
                }
            }
            miSel.Checked = true;
        }
        catch { }
    }
    /// <summary>
    /// Checks the "all" entry, then rebuilds the clients menu and the site list with no division
    /// selected.
    /// </summary>
    protected void SelectAllDivisions()
    {
        this.UnCheckAll(b_Division, 0);
        this.mSelDivision = null;
        this.BuildClientsMenu(null);
        this.BuildSitesList();
    }

    protected Division FindDivision(PrimaryKey inKey)
    {
        // Returns the division with the given key, or null if none matches.
        foreach (Division d in this.mDivisions)
        {
            if (d.Key == inKey)
                return d;
        }
        return null;
    }
    protected void OnClick_Divisions(object inSender, System.EventArgs e)
    {
        NORDADEXMenuItem mi = inSender as NORDADEXMenuItem;
        if (null == mi)
            return;
        // A null key comes from the "all" entry.
        if (mi.Key == null)
            mSelDivision = null;
        else
            mSelDivision = this.FindDivision(mi.Key);

        this.UnCheckAll(b_Division, -1);
        mi.Checked = true;

        // Client and contract selections are cleared before the rebuild, because the Clients and
        // Contracts properties return only the selection while one is set.
        this.mSelClient = null;
        this.mSelContract = null;
        this.BuildClientsMenu(null);
        this.BuildSitesList();
    }

    protected void BuildClientsMenu(PrimaryKey inSelKey)
    {

        if (this.InvokeRequired)
        {
            this.Invoke(new GeneralCallback_Key(this.BuildClientsMenu), inSelKey);
            return;
        }

        // Read while mSelClient still holds its value from before the call. When it is set, the
        // property returns only that client.
        ArrayList Clients = this.Clients;
        while (b_Client.DropDownItems.Count > 0)
        {
            ToolStripItem tsmi = b_Client.DropDownItems[0];
            b_Client.DropDownItems.RemoveAt(0);
            tsmi.Dispose();
        }

        // The "all" entry stays checked unless a client's key matches inSelKey, which also makes
        // that client the selection.
        this.mSelClient = null;
        NORDADEXMenuItem all;
        NORDADEXMenuItem miSel = all = new NORDADEXMenuItem(null, HQ.Scheduling.SchedulingLocalization.s_AllClients, OnClick_Clients);
        b_Client.DropDownItems.Add(all);

        // Separator
        System.Windows.Forms.ToolStripSeparator sep = new ToolStripSeparator();
        b_Client.DropDownItems.Add(sep);

        foreach (Client c in Clients)
        {
            NORDADEXMenuItem cli = new NORDADEXMenuItem(c.Key, c.Name, OnClick_Clients);
            b_Client.DropDownItems.Add(cli);
            if (c.Key == inSelKey)
            {
                miSel = cli;
                this.mSelClient = c;
            }
        }
        miSel.Checked = true;
    }

    protected void SelectAllClients()
    {
        this.UnCheckAll(b_Client, 0);
        this.mSelClient = null;
        this.BuildContractsMenu(null);
        this.BuildSitesList();
    }

    protected void OnClick_Clients(object inSender, System.EventArgs e)
    {
        NORDADEXMenuItem mi = inSender as NORDADEXMenuItem;
        if (null == mi)
            return;

        // The client is looked up by key across all loaded divisions.
        this.mSelClient = Division.FindClient(this.mDivisions, mi.Key);
        this.UnCheckAll(b_Client, -1);
        mi.Checked = true;

        // The contract selection is cleared so the rebuilt contracts menu lists every contract of
        // the new client scope.
        this.mSelContract = null;
        this.BuildContractsMenu(null);
        this.BuildSitesList();
    }

    protected void BuildContractsMenu(PrimaryKey inSelKey)
    {
        if (this.InvokeRequired)
        {
            this.Invoke(new GeneralCallback_Key(this.BuildContractsMenu), inSelKey);
            return;
        }

        // Read while mSelContract still holds its value from before the call, so a set contract
        // yields a one-item list.
        ArrayList Contracts = this.Contracts;
        while (b_Contract.DropDownItems.Count > 0)
        {
            ToolStripItem tsmi = b_Contract.DropDownItems[0];
            b_Contract.DropDownItems.RemoveAt(0);
            tsmi.Dispose();
        }

        this.mSelContract = null;
        NORDADEXMenuItem all;
        NORDADEXMenuItem miSel = all = new NORDADEXMenuItem(null, HQ.Scheduling.SchedulingLocalization.s_AllContracts, OnClick_Contracts);
        b_Contract.DropDownItems.Add(all);

        // Separator
        System.Windows.Forms.ToolStripSeparator sep = new ToolStripSeparator();
        b_Contract.DropDownItems.Add(sep);

        foreach (Contract c in Contracts)
        {
            NORDADEXMenuItem con = new NORDADEXMenuItem(c.Key, c.Name, OnClick_Contracts);
            b_Contract.DropDownItems.Add(con);
            if (c.Key == inSelKey)
            {
                miSel = con;
                this.mSelContract = c;
            }
        }
        miSel.Checked = true;
    }

    protected void SelectAllContracts()
    {
        this.UnCheckAll(b_Contract, 0);
        this.mSelContract = null;
        this.BuildSitesList();
    }
    protected void OnClick_Contracts(object inSender, System.EventArgs e)
    {
        NORDADEXMenuItem mi = inSender as NORDADEXMenuItem;
        if (null == mi)
            return;

        // The contract is looked up by key across all loaded divisions, then the site list is
        // rebuilt against it.
        this.mSelContract = Division.FindContract(this.mDivisions, mi.Key);
        this.UnCheckAll(b_Contract, -1);
        mi.Checked = true;

        this.BuildSitesList();
    }
    /// <summary>
    /// Finds the list item whose Site is the same instance and recolours only that row.
    /// </summary>
    protected void UpdateSite(Site inSite)
    {
        if (this.InvokeRequired)
        {
            this.Invoke(new UpdateSiteCallback_Site(this.UpdateSite), inSite);
            return;
        }

        if (this.lv_Sites.Items == null)
            return;
        foreach (SiteListItem lvi in this.lv_Sites.Items)
        {
            if (lvi != null && lvi.Site != null && lvi.Site == inSite)
            {
                this.UpdateSite(lvi);
                break;
            }
        }
    }
    /// <summary>
    /// Colour rules, from highest to lowest: no posts gives LightGray. An unassigned occurrence
    /// ending after mStartDate gives Red. An assigned tentative one gives Purple. A missing actual
    /// start or end when the whole period is past gives Orange. A post with no shifts gives
    /// DarkGray. Anything else is Black.
    /// </summary>
    protected void UpdateSite(SiteListItem inLVI)
    {
        if (this.InvokeRequired)
        {
            this.Invoke(new UpdateSiteCallback(this.UpdateSite), inLVI);
            return;
        }
        if (null == inLVI)
            return;
        Site s = inLVI.Site;

        System.Drawing.Color clr = inLVI.ForeColor;
        if (s.Elements == null || s.Elements.Count == 0)
        {
            clr = System.Drawing.Color.LightGray;
        }
        else
        {
            bool hasOpenPost = false;
            bool hasAvailableStaff = false;
            bool hasTentativeShift = false;
            bool hasIncompleteShift = false;
            // True only when the whole viewed period ended before today.
            bool isPastDate = mEndDate < DateTime.Today;
            foreach (Post p in s.Elements)
            {
                if (p.Elements.Count == 0)
                    hasOpenPost = true;
                else if (p.Elements != null)
                {
                    foreach (Shift sh in p.Elements)
                    {
                        if (sh.ActualShifts != null)
                        {
                            foreach (ActualShift a in sh.ActualShifts)
                            {
                                // Cancelled occurrences and those ending before the period start
                                // are ignored.
                                if (a.Cancelled || a.ScheduledEnd < mStartDate)
                                    continue;
                                if (!a.Assigned)
                                {
                                    if (a.ScheduledEnd > mStartDate)
                                        hasAvailableStaff = true;
                                }
                                else if (a.Tentative)
                                    hasTentativeShift = true;
                                if (isPastDate)
                                {
                                    if (!a.HasActualStart || !a.HasActualEnd)
                                        hasIncompleteShift = true;
                                }
                            }
                        }
                        // Once an open unassigned occurrence is found, both loops stop early,
                        // since red outranks every other state.
                        if (hasAvailableStaff)
                            break;
                    }
                }
                if (hasAvailableStaff)
                    break;
            }
            if (hasAvailableStaff)
                clr = System.Drawing.Color.Red;
            else if (hasTentativeShift)
                clr = System.Drawing.Color.Purple;
            else if (hasIncompleteShift)
                clr = System.Drawing.Color.Orange;
            else if (hasOpenPost)
                clr = System.Drawing.Color.DarkGray;
            else
                clr = System.Drawing.Color.Black;
        }
        // ForeColor is written only when it changes.
        if (inLVI.ForeColor != clr)
            inLVI.ForeColor = clr;
    }
    protected void UpdateSiteList()
    {
        if (this.InvokeRequired)
        {
            this.Invoke(new GeneralCallback(this.UpdateSiteList));
            return;
        }
        // Recolours every site row inside a single BeginUpdate and EndUpdate.
        this.lv_Sites.BeginUpdate();
        foreach (SiteListItem lvi in this.lv_Sites.Items)
        {
            this.UpdateSite(lvi);
        }
        this.lv_Sites.EndUpdate();
    }
    protected void BuildSitesList()
    {
        if (this.InvokeRequired)
        {
            this.Invoke(new GeneralCallback(this.BuildSitesList));
            return;
        }

        if (null == this.Sites)
        {
            this.lv_Sites.Items.Clear();
            return;
        }

        // The list is rebuilt from Sites, and each new row is coloured as it is added.
        // SetupSiteInfo runs afterward.
        ArrayList sites = this.Sites;
        this.lv_Sites.Items.Clear();

        this.lv_Sites.BeginUpdate();
        foreach (Site s in sites)
        {
            SiteListItem i = new SiteListItem(s);
            lv_Sites.Items.Add(i);
            this.UpdateSite(i);
        }
        this.lv_Sites.EndUpdate();

        this.SetupSiteInfo();
    }
    #endregion
    #region Post Control
    protected void BuildPostsList()
    {
        if (this.InvokeRequired)
        {
            this.Invoke(new GeneralCallback(this.BuildPostsList));
            return;
        }
        // Tooltips, panel controls and post combo entries are cleared first. mSelectedShift is
        // reset because the shift controls it referred to are being rebuilt.
        this.mToolTip.RemoveAll();
        foreach (System.Windows.Forms.Control c in this.p_SiteSchedule.Controls)
            c.Dispose();
        this.p_SiteSchedule.Controls.Clear();
        this.cb_Posts.Items.Clear();
        this.mSelectedShift = null;
        Site site = GetSite;
        if (null == site)
            return;

        // y is the running vertical offset. BuildPost advances it by reference so each post stacks
        // below the last.
        int y = 0;
        int width = p_SiteSchedule.Width;

        // Compute container weeks
        bool split = false;
        System.DateTime startDate = this.mStartDate;
        System.DateTime endDate = this.mEndDate;
        System.DateTime startSplit = this.mStartDate;
        System.DateTime endSplit = this.mEndDate;

        // In the split view, the first block covers seven days from mStartDate (index 1) and the
        // second runs from there to mEndDate (index 2). Otherwise each post gets one block with
        // index 0.
        if (this.mi_View2WeeksDown.Checked)
        {
            split = true;
            endSplit = startSplit.AddDays(7);
            startDate = endSplit;
        }

        foreach (Post p in site.Elements)
        {
            this.BuildPost(p, site, split ? 1 : 0, ref y, width, startSplit, endSplit);
            if (split)
                this.BuildPost(p, site, 2, ref y, width, startDate, endDate);
        }

        // A pending mPostToSelect is matched by post key and then cleared, so it applies to one
        // rebuild only. Otherwise the first post is selected. Either selection fires
        // cb_Posts_SelectedIndexChanged, which scrolls to it.
        if (mPostToSelect == null)
        {
            if (this.cb_Posts.Items.Count > 0)
                this.cb_Posts.SelectedIndex = 0;
        }
        else
        {
            foreach (ScheduleControl cont in cb_Posts.Items)
            {
                if (cont.Post.Key == mPostToSelect)
                {
                    this.cb_Posts.SelectedItem = cont;
                    break;
                }
            }
            mPostToSelect = null;
        }

        // The employee list is refreshed after the rebuild.
        DisplayEmployees();
    }

    protected void BuildPost(Post p,
        Site site, int inSplitIndex, ref int y, int width,
        System.DateTime inStartDate, System.DateTime inEndDate)
    {
        // Stacks three controls: a 30-pixel header button, the schedule control, and a 30-pixel
        // label with location and comments. A 5-pixel gap follows the button and the label.
        const int left = 0;

        PostButton pb = new Schedules.PostButton(p, left, y, width, 30, inSplitIndex);
        pb.BackColor = System.Drawing.Color.DarkBlue;
        pb.ForeColor = System.Drawing.Color.White;
        pb.Click += new System.EventHandler(this.PostClicked);

        this.p_SiteSchedule.Controls.Add(pb);
        y += pb.Height + 5;

        ScheduleControl schedule = new ScheduleControl(this.mConnMgr, this, p, inStartDate, inEndDate, left, y, width);
        this.p_SiteSchedule.Controls.Add(schedule);
        y += schedule.Height;

        System.Windows.Forms.Label pl = new PostLabel(p.Location + "\n" + p.Comments,
                                                        left, y, width, 30);
        // With UseMnemonic off, an ampersand in the location or comments is shown literally
        // instead of marking an access key.
        pl.UseMnemonic = false;
        this.p_SiteSchedule.Controls.Add(pl);
        y += pl.Height + 5;

        // The combo holds ScheduleControl instances, which the selection handler's cast relies on.
        // In split view each post adds two entries.
        cb_Posts.Items.Add(schedule);
    }

    private void cb_Posts_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Skipped while the scroll handler is setting the selection, so the two handlers do not
        // drive each other.
        if (mScrollSelectPost)
            return;
        Control c = cb_Posts.SelectedItem as Control;
        if (null == c)
            return;
        p_SiteSchedule.ScrollControlIntoView(c);

        ScheduleControl sc = (ScheduleControl)c;
        // After the schedule, the first PostButton for the same post is scrolled into view so the
        // header shows as well.
        foreach (Control cc in this.p_SiteSchedule.Controls)
        {
            if (cc is PostButton)
            {
                PostButton pb = (PostButton)cc;
                if (pb.Post == sc.Post)
                {
                    this.p_SiteSchedule.ScrollControlIntoView(pb);
                    return;
                }
            }
        }
    }

    private void p_SiteSchedule_Scroll(object sender, ScrollEventArgs e)
    {
        if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
        {
            foreach (Control c in this.p_SiteSchedule.Controls)
            {
                // Picks the first control straddling the panel's top edge: its top is at or above
                // zero and its bottom at or below.
                if (c.Location.Y <= 0 && c.Location.Y + c.Size.Height >= 0)
                {
                    this.mScrollSelectPost = true;
                    if (c is ScheduleControl)
                    {
                        if (c != cb_Posts.SelectedItem)
                        {
                            // If the control about to be deselected holds focus, focus moves to
                            // the panel first.
                            if (c.Focused)
                            {
                                p_SiteSchedule.Focus();
                            }
                            cb_Posts.SelectedItem = c;
                        }
                    }
                    else if (c is PostButton)
                    {
                        // A header button maps to the first schedule control of the same post.
                        PostButton pb = (PostButton)c;
                        foreach (Control sc in this.p_SiteSchedule.Controls)
                        {
                            if (sc is ScheduleControl)
                            {
                                ScheduleControl schedule = (ScheduleControl)sc;
                                if (schedule.Post == pb.Post)
                                {
                                    if (schedule != cb_Posts.SelectedItem)
                                    {
                                        if (c.Focused)
                                        {
                                            p_SiteSchedule.Focus();
                                        }
                                        cb_Posts.SelectedItem = schedule;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    // The guard is reset before returning. A PostLabel at the top edge also ends
                    // the scan without changing the selection.
                    this.mScrollSelectPost = false;
                    return;
                }
            }
        }
    }

    private void PostClicked(object sender, EventArgs e)
    {
        PostButton pb = sender as PostButton;
        if (null == pb)
            return;
        Site site = this.GetSite;
        if (null == site)
            return;

        // Opens the post editor with the site's key, its contract's key and the period start.
        // Cancelling leaves everything as it was.
        HQ.Scheduling.LVI_Post lvi = new HQ.Scheduling.LVI_Post(this.mConnMgr, pb.Post);

        EditPost dlg = new EditPost(this.mConnMgr,
                                    site.Key,
                                    site.GetAncestor<Contract>().Key,
                                    lvi,
                                    mStartDate);
        if (DialogResult.Cancel == dlg.ShowDialog(this))
            return;

        // After a confirmed edit, the whole post panel is rebuilt, which also clears the selected
        // shift.
        this.BuildPostsList();
    }
    #endregion

} // class
