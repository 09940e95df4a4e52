/*
 * Lets the user edit up to three auto-complete rules for one checklist template, each rule being
 * one row of combo boxes chosen by target, event, detail type, detail and new status. Setup links
 * each row's controls to an ACData entry through the control's Tag, LoadData fills entries from
 * the checklist_autocomplete table, and SetupTargets starts a cascade in which each combo's
 * selection handler stores the choice and rebuilds the combos after it. b_Save_Click then inserts,
 * deletes or updates one table row per entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
  public partial class ChecklistAutoCompleteOptions : Form
  {
    /// <summary>
    /// State of one rule row plus the six controls of that row; the fields hold what is written
    /// back on save.
    /// </summary>
    private class ACData
    {
      /// <summary>
      /// Null until the entry has a stored row, which makes b_Save_Click insert rather than update
      /// or delete.
      /// </summary>
      public PrimaryKey mKey;
      /// <summary>
      /// Set by every selection handler and by ClearClick; an entry with a key is updated only when
      /// this is true.
      /// </summary>
      public bool mDirty;
      public PrimaryKey.EOwner mTargetType;
      public PrimaryKey.EOwner mDetailType;
      public PrimaryKey mDetailKey;
      public uint mEventCode;
      /// <summary>
      /// Used when no status is loaded, so new rows start at index 0 of the status combo.
      /// </summary>
      public DynamicChecklist.EStatus mNewStatus = DynamicChecklist.EStatus.eComplete;

      public ComboBox cb_Target;
      public ComboBox cb_DetailType;
      public ComboBox cb_Detail;
      public ComboBox cb_Event;
      public ComboBox cb_NewStatus;
      public Button b_Clear;
    }

    private ConnMgr mConnMgr;
    private PrimaryKey mCLTemplateKey;
    private List<ACData> mACData;
    /// <summary>
    /// Must match the number of numbered control rows in the designer (suffixes 0 to 2), since
    /// Setup looks each one up by name.
    /// </summary>
    private const int kEntryCount = 3;

    /// <summary>
    /// InitializeComponent must run before Setup, which finds the controls by name, and Setup must
    /// run before loading, which indexes mACData.
    /// </summary>
    public ChecklistAutoCompleteOptions(ConnMgr inConnMgr, PrimaryKey inCLTemplateKey)
    {
      InitializeComponent();
      mConnMgr = inConnMgr;
      mCLTemplateKey = inCLTemplateKey;

      Setup();
      if (mCLTemplateKey == null)
        PrepareForNew();
      else
        LoadData();
    }

    /// <summary>
    /// Rows fill the slots in the order the query returns them; with fewer than three rows, the
    /// remaining entries keep their defaults and null key.
    /// </summary>
    private void LoadData()
    {
      const string sql = @"SELECT * FROM checklist_autocomplete WHERE FK_ChecklistTemplate=@FK_ChecklistTemplate";
      Query q = new Query(mConnMgr, sql, "checklist_autocomplete");
      q.AddInputParameter("@FK_ChecklistTemplate", mCLTemplateKey);
      DataTable dt = q.Run();
      q.Close();

      int idx = 0;
      foreach (DataRow dr in dt.Rows)
      {
        var data = mACData[idx];

        data.mKey = new PrimaryKey(dr);
        // The columns are read as int and cast to the enums; EventCode is read as int and then
        // cast to uint.
        data.mTargetType = (PrimaryKey.EOwner)((int)dr["Target"]);
        data.mDetailType = (PrimaryKey.EOwner)((int)dr["DetailType"]);
        // A null DetailKey leaves mDetailKey null, so no detail item matches and SetupDetail falls
        // back to the first item.
        if (!dr.IsNull("DetailKey"))
          data.mDetailKey = new PrimaryKey(dr, "DetailKey");
        data.mEventCode = (uint)((int)dr["EventCode"]);
        data.mNewStatus = (DynamicChecklist.EStatus)((int)dr["NewStatus"]);

        // Stops after the third row, so extra stored rows are neither shown nor touched by save.
        if (++idx >= kEntryCount)
          break;
      }

      // Runs for every slot, filled or not, after all fields are set, because the cascade started
      // here reads those fields to choose its selections.
      foreach (var data in mACData)
        SetupTargets(data);
    }

    private void PrepareForNew()
    {
      foreach (var data in mACData)
        SetupTargets(data);
    }

    /// <summary>
    /// Controls.Find with false searches only the form's direct children, where the designer places
    /// the rows; a missing name makes the [0] index throw.
    /// </summary>
    private void Setup()
    {
      mACData = new List<ACData>(kEntryCount);
      for (int i = 0; i < kEntryCount; ++i)
      {
        var data = new ACData
        {
          mDirty = false,
          cb_Target = Controls.Find($"cb_Target{i}", false)[0] as ComboBox,
          cb_DetailType = Controls.Find($"cb_DetailType{i}", false)[0] as ComboBox,
          cb_Detail = Controls.Find($"cb_Detail{i}", false)[0] as ComboBox,
          cb_Event = Controls.Find($"cb_Event{i}", false)[0] as ComboBox,
          cb_NewStatus = Controls.Find($"cb_NewStatus{i}", false)[0] as ComboBox,
          b_Clear = Controls.Find($"b_Clear{i}", false)[0] as Button
        };
        // The handlers are shared by all rows and cast Tag back to int to find the entry; for
        // example, cb_Event2 has Tag 2 and edits mACData[2].
        data.cb_Target.Tag = i;
        data.cb_DetailType.Tag = i;
        data.cb_Detail.Tag = i;
        data.cb_Event.Tag = i;
        data.cb_NewStatus.Tag = i;
        data.b_Clear.Tag = i;

        mACData.Add(data);
      }
    }

    /// <summary>
    /// Offers only the Person target; if the entry's target is eEmployee it is selected, which
    /// raises TargetSelectedIndexChanged, marks the entry dirty and builds its events.
    /// </summary>
    private void SetupTargets(ACData data)
    {
      var cb = data.cb_Target;
      cb.Items.Clear();

      Action<string, PrimaryKey.EOwner> add = (name, owner) =>
      {
        var pk_i = new PKListItem<PrimaryKey.EOwner>(name, owner);
        cb.Items.Add(pk_i);
        if (data.mTargetType == owner)
          cb.SelectedItem = pk_i;
      };
      add("Person", PrimaryKey.EOwner.eEmployee);
    }

    /// <summary>
    /// Clears and disables both the detail-type and detail combos before refilling, so an earlier
    /// choice never outlives a change of event.
    /// </summary>
    private void SetupDetailType(ACData data)
    {
      var cb = data.cb_DetailType;
      cb.Items.Clear();
      cb.Enabled = false;
      data.cb_Detail.Items.Clear();
      data.cb_Detail.Enabled = false;

      if (data.cb_Target.SelectedItem is not PKListItem<PrimaryKey.EOwner> pk_i)
        return;

      Action<PrimaryKey.EOwner> add = owner =>
      {
        var pk_i = new PKListItem<PrimaryKey.EOwner>(PrimaryKey.OwnerName(owner), owner);
        cb.Items.Add(pk_i);
        if (data.mDetailType == owner)
          cb.SelectedItem = pk_i;
      };

      // For a Person target, only the badge events offer a detail type; other Person events leave
      // the combo empty and disabled.
      switch (pk_i.Data)
      {
        case PrimaryKey.EOwner.eEmployee:
          switch ((Employee.EEvents)data.mEventCode)
          {
            case Employee.EEvents.eGotTestBadge:
            case Employee.EEvents.eGotVisitorBadge:
              add(PrimaryKey.EOwner.eReceivable);
              break;
          }
          break;
        case PrimaryKey.EOwner.eTestSeries:
          break;
        case PrimaryKey.EOwner.eDocument:
          add(PrimaryKey.EOwner.eReceivable);
          break;
      }

      // Selecting the stored or first item raises DetailTypeSelectedIndexChanged, which fills the
      // detail combo.
      cb.Enabled = cb.Items.Count > 0;
      if (cb.SelectedItem == null && cb.Enabled)
        cb.SelectedIndex = 0;
    }

    private void SetupDetail(ACData data)
    {
      var cb = data.cb_Detail;
      cb.Items.Clear();
      cb.Enabled = false;

      if (data.cb_DetailType.SelectedItem is not PKListItem<PrimaryKey.EOwner> pk_i)
        return;

      // Each case loads pick-list rows from a different table and selects the one whose key equals
      // mDetailKey.
      switch (pk_i.Data)
      {
        case PrimaryKey.EOwner.eReceivable:
        {
          const string sql = "SELECT PK_Index, Descr FROM receivables WHERE IsDocument=@IsDocument AND Deprecated=@Deprecated ORDER BY Descr";
          Query q = new Query(mConnMgr, sql, "receivables");
          q.AddInputParameter("@IsDocument", true);
          q.AddInputParameter("@Deprecated", false);
          DataTable dt = q.Run();
          q.Close();

          foreach (DataRow dr in dt.Rows)
          {
            var pk_i2 = new PKListItem(dr, dr["Descr"] as string);
            cb.Items.Add(pk_i2);
            if (data.mDetailKey == pk_i2.Key)
              cb.SelectedItem = pk_i2;
          }
        }
        break;
        case PrimaryKey.EOwner.ePolygraph:
        {
          // Keeps test types whose Type value shares a bit with the @Type mask.
          const string sql = "SELECT PK_Index, Name FROM testtypes WHERE (Type & @Type)<>0 AND Deprecated=@Deprecated ORDER BY Name";
          Query q = new Query(mConnMgr, sql, "receivables");
          q.AddInputParameter("@Type", 2);
          q.AddInputParameter("@Deprecated", false);
          DataTable dt = q.Run();
          q.Close();

          foreach (DataRow dr in dt.Rows)
          {
            var pk_i2 = new PKListItem(dr, dr["Name"] as string);
            cb.Items.Add(pk_i2);
            if (data.mDetailKey == pk_i2.Key)
              cb.SelectedItem = pk_i2;
          }
        }
        break;
        case PrimaryKey.EOwner.eBadgeType:
        {
          const string sql = "SELECT PK_Index, Descr FROM badgetypes WHERE Active=@Active ORDER BY Descr";
          Query q = new Query(mConnMgr, sql, "receivables");
          q.AddInputParameter("@Active", true);
          DataTable dt = q.Run();
          q.Close();

          foreach (DataRow dr in dt.Rows)
          {
            var pk_i2 = new PKListItem(dr, dr["Descr"] as string);
            cb.Items.Add(pk_i2);
            if (data.mDetailKey == pk_i2.Key)
              cb.SelectedItem = pk_i2;
          }
        }
        break;
      }

      // Falling back to index 0 raises DetailSelectedIndexChanged, so mDetailKey takes the first
      // row's key.
      cb.Enabled = cb.Items.Count > 0;
      if (cb.SelectedItem == null && cb.Enabled)
        cb.SelectedIndex = 0;
    }

    /// <summary>
    /// The offered events depend on the target and, for test series, on the selected detail type;
    /// detType is eUnknown when none is selected.
    /// </summary>
    private void SetupEvents(ACData data)
    {
      var cb = data.cb_Event;
      cb.Items.Clear();
      cb.Enabled = false;

      if (data.cb_Target.SelectedItem is not PKListItem<PrimaryKey.EOwner> pk_i)
        return;

      var detType = data.cb_DetailType.SelectedItem != null ? ((PKListItem<PrimaryKey.EOwner>)data.cb_DetailType.SelectedItem).Data : PrimaryKey.EOwner.eUnknown;

      switch (pk_i.Data)
      {
        case PrimaryKey.EOwner.eTestSeries:
          switch (detType)
          {
            case PrimaryKey.EOwner.ePolygraph:
            {
              Action<Tests.ETestEvents> add = action =>
              {
                var pk_i2 = new PKListItem<uint>(Tests.EventMessage(action), (uint)action);
                cb.Items.Add(pk_i2);
                if (data.mEventCode == (uint)action)
                  cb.SelectedItem = pk_i2;
              };
              add(Tests.ETestEvents.ePolygraphCheckedIn);
              add(Tests.ETestEvents.ePolygraphCompleted);
              add(Tests.ETestEvents.ePolygraphCancelled);
              add(Tests.ETestEvents.ePolygraphNoShow);
              add(Tests.ETestEvents.ePolygraphOpenedTest);
              add(Tests.ETestEvents.ePolygraphReviewed);
              add(Tests.ETestEvents.ePolygraphScheduled);
              add(Tests.ETestEvents.ePolygraphReScheduled);
              add(Tests.ETestEvents.ePolygraphVoided);
              break;
            }
            case PrimaryKey.EOwner.eBadgeType:
            {
              Action<Tests.ETestEvents> add = action =>
              {
                var pk_i2 = new PKListItem<uint>(Tests.EventMessage(action), (uint)action);
                cb.Items.Add(pk_i2);
                if (data.mEventCode == (uint)action)
                  cb.SelectedItem = pk_i2;
              };
              add(Tests.ETestEvents.eBadgeScheduled);
              add(Tests.ETestEvents.eBadgeScheduleUpdated);
              break;
            }
          }
          break;
        case PrimaryKey.EOwner.eEmployee:
        {
          // reqDetType eUnknown means the event is offered whatever the detail type; any other
          // value requires it to match detType.
          Action<Employee.EEvents, PrimaryKey.EOwner> add = (action, reqDetType) =>
          {
            if (reqDetType == PrimaryKey.EOwner.eUnknown || reqDetType == detType)
            {
              var pk_i2 = new PKListItem<uint>(Employee.EventMessage(action), (uint)action);
              cb.Items.Add(pk_i2);
              if (data.mEventCode == (uint)action)
                cb.SelectedItem = pk_i2;
            }
          };
          PrimaryKey.EOwner reqDetTypeAny = PrimaryKey.EOwner.eUnknown;
          add(Employee.EEvents.ePickedUpItem, reqDetTypeAny);
          add(Employee.EEvents.eReceivedItem, reqDetTypeAny);
        }
        break;
        case PrimaryKey.EOwner.eDocument:
        {
          Action<ActionSys.ActionSys.EDocumentEvents> add = action =>
          {
            var pk_i2 = new PKListItem<uint>(ActionSys.ActionSys.EventMessage(action), (uint)action);
            cb.Items.Add(pk_i2);
            if (data.mEventCode == (uint)action)
              cb.SelectedItem = pk_i2;
          };
          add(ActionSys.ActionSys.EDocumentEvents.eAdded);
          add(ActionSys.ActionSys.EDocumentEvents.eUpdated);
          add(ActionSys.ActionSys.EDocumentEvents.eRemoved);
          add(ActionSys.ActionSys.EDocumentEvents.eExpired);
          add(ActionSys.ActionSys.EDocumentEvents.eWillExpire);
        }
        break;
      }

      // Selecting the stored or first event raises EventSelectedIndexChanged, which rebuilds the
      // detail type and status for it.
      cb.Enabled = cb.Items.Count > 0;
      if (cb.SelectedItem == null && cb.Enabled)
        cb.SelectedIndex = 0;
    }

    /// <summary>
    /// The index mapping here must follow the same order as the six status items and the mapping in
    /// NewStatusSelectedIndexChanged.
    /// </summary>
    private void SetupStatus(ACData data)
    {
      var cb = data.cb_NewStatus;
      cb.Enabled = data.cb_Target.SelectedItem != null;

      switch (data.mNewStatus)
      {
        case DynamicChecklist.EStatus.eComplete:
          cb.SelectedIndex = 0;
          break;
        case DynamicChecklist.EStatus.eFailed:
          cb.SelectedIndex = 1;
          break;
        case DynamicChecklist.EStatus.eCancelled:
          cb.SelectedIndex = 2;
          break;
        case DynamicChecklist.EStatus.eOnHold:
          cb.SelectedIndex = 3;
          break;
        case DynamicChecklist.EStatus.eUnused:
          cb.SelectedIndex = 4;
          break;
        case DynamicChecklist.EStatus.eIncomplete:
          cb.SelectedIndex = 5;
          break;
      }

      // A status outside the six, such as eUnknown after ClearClick, leaves nothing selected
      // unless an event is chosen; then index 0 is selected, which the status handler stores as
      // eComplete.
      if (cb.SelectedItem == null && data.mEventCode > 0)
        cb.SelectedIndex = 0;
    }

    private void TargetSelectedIndexChanged(object sender, EventArgs e)
    {
      if (sender is ComboBox cb)
      {
        var data = mACData[(int)cb.Tag];
        data.mDirty = true;

        // When the selection is cleared, pk_i does not match and the stored target is kept as it
        // was, so ClearClick resets the field itself.
        if (cb.SelectedItem is PKListItem<PrimaryKey.EOwner> pk_i)
          data.mTargetType = pk_i.Data;

        // Rebuilding the events continues the cascade through EventSelectedIndexChanged to the
        // detail type and status.
        SetupEvents(data);
      }
    }

    private void DetailTypeSelectedIndexChanged(object sender, EventArgs e)
    {
      if (sender is ComboBox cb)
      {
        var data = mACData[(int)cb.Tag];
        data.mDirty = true;

        if (cb.SelectedItem is PKListItem<PrimaryKey.EOwner> pk_i)
          data.mDetailType = pk_i.Data;

        SetupDetail(data);
      }
    }

    /// <summary>
    /// The last step of the cascade: it only stores the key and rebuilds nothing.
    /// </summary>
    private void DetailSelectedIndexChanged(object sender, EventArgs e)
    {
      if (sender is ComboBox cb)
      {
        var data = mACData[(int)cb.Tag];
        data.mDirty = true;

        if (cb.SelectedItem is PKListItem pk_i)
          data.mDetailKey = pk_i.Key;
      }
    }

    private void EventSelectedIndexChanged(object sender, EventArgs e)
    {
      if (sender is ComboBox cb)
      {
        var data = mACData[(int)cb.Tag];
        data.mDirty = true;

        if (cb.SelectedItem is PKListItem<uint> pk_i)
          data.mEventCode = pk_i.Data;

        // The detail type depends on the event, so it must be rebuilt whenever the event changes;
        // SetupStatus then enables the status combo.
        SetupDetailType(data);
        SetupStatus(data);
      }
    }

    private void NewStatusSelectedIndexChanged(object sender, EventArgs e)
    {
      if (sender is ComboBox cb)
      {
        var data = mACData[(int)cb.Tag];
        data.mDirty = true;

        // Index 0 to 5 maps to the status in the same order SetupStatus uses; index -1 after
        // clearing leaves mNewStatus unchanged.
        switch (cb.SelectedIndex)
        {
          case 0: data.mNewStatus = DynamicChecklist.EStatus.eComplete; break;
          case 1: data.mNewStatus = DynamicChecklist.EStatus.eFailed; break;
          case 2: data.mNewStatus = DynamicChecklist.EStatus.eCancelled; break;
          case 3: data.mNewStatus = DynamicChecklist.EStatus.eOnHold; break;
          case 4: data.mNewStatus = DynamicChecklist.EStatus.eUnused; break;
          case 5: data.mNewStatus = DynamicChecklist.EStatus.eIncomplete; break;
        }
      }
    }

    /// <summary>
    /// Marks the row for removal: with target eUnknown, save deletes a stored row and skips an
    /// unsaved one.
    /// </summary>
    private void ClearClick(object sender, EventArgs e)
    {
      if (sender is Button b)
      {
        var data = mACData[(int)b.Tag];
        data.mDirty = true;

        // Fields are reset before the selections are cleared, so the handlers raised by the
        // clearing find no stored values to reselect.
        data.mTargetType = PrimaryKey.EOwner.eUnknown;
        data.mDetailType = PrimaryKey.EOwner.eUnknown;
        data.mDetailKey = null;
        data.mEventCode = 0;
        data.mNewStatus = DynamicChecklist.EStatus.eUnknown;

        data.cb_Target.SelectedItem = null;
        data.cb_DetailType.SelectedItem = null;
        data.cb_Detail.SelectedItem = null;
        data.cb_Event.SelectedItem = null;
        data.cb_NewStatus.SelectedItem = null;
      }
    }

    /// <summary>
    /// One NonQuery is reused, reset with new SQL for each entry, and closed after the loop.
    /// </summary>
    private void b_Save_Click(object sender, EventArgs e)
    {
      NonQuery nq = new NonQuery(mConnMgr);
      foreach (var data in mACData)
      {
        // A new entry is inserted only once a target has been chosen; otherwise nothing is written
        // for it.
        if (data.mKey == null)
        {
          // New
          if (data.mTargetType != PrimaryKey.EOwner.eUnknown)
          {
            const string sql = @"INSERT INTO checklist_autocomplete SET FK_ChecklistTemplate=@FK_ChecklistTemplate, Target=@Target, DetailType=@DetailType,DetailKey=@DetailKey, EventCode=@EventCode, NewStatus=@NewStatus";
            nq.Reset(sql);
            nq.AddInputParameter("@FK_ChecklistTemplate", mCLTemplateKey);
            nq.AddInputParameter("@Target", data.mTargetType);
            nq.AddInputParameter("@DetailType", data.mDetailType);
            nq.AddInputParameter("@DetailKey", data.mDetailKey);
            nq.AddInputParameter("@EventCode", data.mEventCode);
            nq.AddInputParameter("@NewStatus", data.mNewStatus);
            nq.Run();
          }
        }
        else if (data.mTargetType == PrimaryKey.EOwner.eUnknown)
        {
          // Delete
          string sql = "DELETE FROM checklist_autocomplete WHERE " + PrimaryKey.WhereClause;
          nq.Reset(sql);
          // The key's own where parameters identify the row, matching PrimaryKey.WhereClause in
          // the SQL.
          data.mKey.AddWhereParms(nq);
          nq.Run();
        }
        else if (data.mDirty)
        {
          // Update
          string sql = "UPDATE checklist_autocomplete SET FK_ChecklistTemplate=@FK_ChecklistTemplate, Target=@Target, DetailType=@DetailType,DetailKey=@DetailKey, EventCode=@EventCode, NewStatus=@NewStatus WHERE " + PrimaryKey.WhereClause;
          // Only the WHERE parameters come from the key; all other columns are rewritten from the
          // entry's fields.
          nq.Reset(sql);
          data.mKey.AddWhereParms(nq);
          nq.AddInputParameter("@FK_ChecklistTemplate", mCLTemplateKey);
          nq.AddInputParameter("@Target", data.mTargetType);
          nq.AddInputParameter("@DetailType", data.mDetailType);
          nq.AddInputParameter("@DetailKey", data.mDetailKey);
          nq.AddInputParameter("@EventCode", data.mEventCode);
          nq.AddInputParameter("@NewStatus", data.mNewStatus);
          nq.Run();
        }
      }
      nq.Close();

      // b_Save has no DialogResult of its own, so OK is set here after all writes have run.
      DialogResult = DialogResult.OK;
      Close();
    }
  }
}
