namespace HQ;

using System.Data;
using Devart.Data.MySql;
using HQ.ActionSys;
using HQ.Users;

/*! \page DynamicChecklist Dynamic Checklist
 * A checklist is a combination of simple tasks that have to be completed on a subject or other data item
 * like an exam.
 * We have a simple (but insufficient) way of recording what checklist items a subject has to receive currently on
 * the Personnel screen.  Checklist Items are defined by VELRINIX staff only, and are not editable by end users.
 * A Checklist has two components:
 * \li A checklist item itself, which may be associated with a subject or exam.  Periodic exams are scheduled based on
 * a table of exam intervals that applies to all subjects (unfortunately).
 * \li An indepenendent table of periodic checklist items which can be assigned (manually or automatically)
 * on an ongoing basis.  An example is the CETs for police - for most subjects, they must be retested every year.  This table
 * also includes items like regular 30-day reviews (when the data indicates questions must be answered), which should be scheduled within a certain amount of days of an exam.
 * When a checklist item is completed, other items may become due, based on the initial configuration.
 * 
 * \section cl_sets Checklist Item Sets
 * Checklist items are stored in a table called checklist_items.  This table is keyed on the item key and name.
 * To allow different organizations to fully configure all the items they require,  checklist items are grouped into a checklist_item_set,
 * which may be configured and used by multiple organizations.  Different organizations may configure the base items in different ways.
 *
 * \section cl_serv Checklist Server Files
 * The following files control checklist functionality.
 * \li cdDynamicChecklist holds a checklist instance for a specific exam, subject, or other object.
 * It encapsulates all database access methods, and is modeled as a generic object.
 * \li cdDynamicChecklistTemplate - holds the data which defines a particular possible checklist item.
 */

///
/// <summary>
/// A single checklist item instance.
/// </summary>
///
/// <remarks>
/// Dynamic Checklist stores information about a single instance of a single possibel checklist item.  
/// The checklist item itself maybe optionally associated with a subject, exam, or checklist,
/// and may have a number of checklist items dependent upon it.
/// </remarks>
public class DynamicChecklist
{
    ///
    /// <summary>
    /// Get the current Checklist key, null if not loaded.
    /// </summary>
    ///
    ///
    /// <value>
    /// The checklist key.
    /// </value>
    ///
    public PrimaryKey ChecklistKey { get; private set; }

    ///
    /// <summary>
    /// Get the owner key for the checklist item origin.
    /// </summary>
    ///
    ///
    /// <value>
    /// The item owner.
    /// </value>
    ///
    public PrimaryKey.EOwner ItemOwner { get; private set; }
    ///
    /// <summary>
    /// Get the primary key of the checklist item origin.
    /// </summary>
    ///
    ///
    /// <value>
    /// The item key.
    /// </value>
    ///
    public PrimaryKey ItemKey { get; private set; }
    ///
    /// <summary>
    /// Gets the current status.
    /// </summary>
    ///
    ///
    /// <value>
    /// The status.
    /// </value>
    ///
    public EStatus Status { get; private set; } = EStatus.eIncomplete;
    ///
    /// <summary>
    /// Gets the comments.
    /// </summary>
    ///
    ///
    /// <value>
    /// The comments.
    /// </value>
    ///
    public string Comments { get; private set; }
    ///
    /// <summary>
    /// Gets the date and time that the item was completed successfully.
    /// </summary>
    ///
    ///
    /// <value>
    /// The completed.
    /// </value>
    ///
    public DateTime? Completed { get; private set; }
    ///
    /// <summary>
    /// Gets the DateTime that the item should be completed by.
    /// </summary>  
    ///
    ///
    /// <value>
    /// The due date.
    /// </value>
    ///
    public DateTime? DueDate { get; private set; }
    ///
    /// <summary>
    /// Gets Name of the custom.
    /// </summary>
    ///
    ///
    /// <value>
    /// The name of the custom.
    /// </value>
    ///
    public string CustomName { get; private set; }

    ///
    /// <summary>
    /// Gets the assigned user.
    /// </summary>
    ///
    ///
    /// <value>
    /// The assigned user.
    /// </value>
    ///
    public PrimaryKey AssignedUser { get; private set; }
    ///
    /// <summary>
    /// Gets the name of the assigned user.
    /// </summary>
    ///
    ///
    /// <value>
    /// The name of the assigned user.
    /// </value>
    ///
    public string AssignedUserName { get; private set; }

    ///
    /// <summary>
    /// Gets the reference owner.
    /// </summary>
    ///
    ///
    /// <value>
    /// The reference owner.
    /// </value>
    ///
    public PrimaryKey.EOwner RefOwner { get; private set; }
    ///
    /// <summary>
    /// Gets the reference key.
    /// </summary>
    ///
    ///
    /// <value>
    /// The reference key.
    /// </value>
    ///
    public PrimaryKey RefKey { get; private set; }

    ///
    /// <summary>
    /// Key to the dependent checklist item, if it exists.
    /// </summary>
    ///
    ///
    /// <value>
    /// The dependent key.
    /// </value>
    ///
    public PrimaryKey DependentKey { get; private set; }
    ///
    /// <summary>
    /// Gets or sets dependent.
    /// </summary>
    ///
    ///
    /// <value>
    /// The dependent.
    /// </value>
    ///
    /// <remarks>
    /// This will only be valid after a call to GetChecklistForItem()
    /// Note that this may never be populated.  Populating the Dependent DynamicChecklist
    /// object depends on a specific call to GetChecklistForItem, or ordering of calls
    /// back for that.  There is no guarantee that dependent checklist will be seen after the 
    /// parent.
    /// </remarks>
    ///
    public DynamicChecklist Dependent { get; private set; }

    ///
    /// <summary>
    /// Key to the checklist template (the master list of available items).
    /// </summary>
    ///
    ///
    /// <value>
    /// The template key.
    /// </value>
    ///
    public PrimaryKey TemplateKey { get; private set; }
    ///
    /// <summary>
    /// Gets the template under development.
    /// </summary>
    ///
    ///
    /// <value>
    /// The template.
    /// </value>
    ///
    public DynamicChecklistTemplate Template { get; private set; }

    ///
    /// <summary>
    /// Initializes a new instance of the <see cref="DynamicChecklist"/> class.
    /// </summary>
    ///
    ///
    /// <param name="inOwner">  The owner.</param>
    /// <param name="inOwnerKey">   The owner key.</param>
    /// <param name="inTemplate">   The template.</param>
    ///
    /// <remarks>
    /// This constructor is private to enforce creation via the static instance creators.
    /// This instantiation can only be made for checklist items/work in progress.  It cannot
    /// be used to instantiate an existing checklist item.
    /// </remarks>
    ///
    private DynamicChecklist(PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, DynamicChecklistTemplate inTemplate)
    {
        // Builds an unsaved item. ChecklistKey stays null until an INSERT assigns it, so the
        // setters that skip the database on a null key only change memory here.
        ItemOwner = inOwner;
        ItemKey = inOwnerKey;
        Template = inTemplate;
        // A null template is allowed for custom items. TemplateKey then stays null, and Name falls
        // back to CustomName or an empty string.
        if (Template != null)
        {
            TemplateKey = Template.Key;
        }
    }
    ///
    /// <summary>
    /// Instantiates a DynamicChecklist for a specified key.  This creates a deferred execution
    /// Checklist instance that verifies its data when the Load() method is called.
    /// </summary>
    ///
    ///
    /// <param name="inCLKey">  Key into the checklist table.</param>
    ///
    /// <remarks>This constructor cannot be public due to it's reliance on the Load() method.  Load() is async, and cannot be called from an
    /// initializer.</remarks>
    ///
    private DynamicChecklist(PrimaryKey inCLKey)
    {
        // Only the key is set here. Every other field stays at its default until Load finds a
        // matching row.
        ChecklistKey = inCLKey;
    }

    ///
    /// <summary>
    /// Static instance creator for this object given a filled in Datatable.  The main checklist table data is loaded from inChecklistDT,
    /// and if a TemplateKey is found it is loaded from the inTemplateDT dataset.  If the inTemplateDT dataset is not filled
    /// in, then the function will execute a query to load the template when creating the DynamicChecklist.
    /// </summary>
    ///
    ///
    /// <param name="inConnMgr">        Manager for in connection.</param>
    /// <param name="inCLKey">          Id of the in cl.</param>
    /// <param name="inChecklistDT">    The in Checklist database table.</param>
    /// <param name="inTemplateDT">     The in template database table.</param>
    ///
    /// <returns>
    /// DynamicChecklist for the inCLKey provided.
    /// </returns>
    ///
    public static async Task<DynamicChecklist> CreateDynamicChecklist(ConnMgr inConnMgr, PrimaryKey inCLKey, DataTable inChecklistDT, DataTable inTemplateDT)
    {
        // If Load finds no row, the returned object still has only its key and default values.
        // Callers get no error for a missing row.
        DynamicChecklist cl = new DynamicChecklist(inCLKey);
        await cl.Load(inConnMgr, inChecklistDT, inTemplateDT);
        return cl;
    }
    ///
    /// <summary>
    /// Create a new DynamicChecklist item which has not yet been added to the database, associated 
    /// with the specified item/owner and template. 
    /// </summary>
    ///
    ///
    /// <param name="inOwner">      The owner.</param>
    /// <param name="inOwnerKey">   The owner key.</param>
    /// <param name="inTemplate">   The template.</param>
    ///
    /// <returns>
    /// A DynamicChecklist which may be appended to the checklist table.
    /// </returns>
    ///
    public static DynamicChecklist CreateDynamicChecklist(PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, DynamicChecklistTemplate inTemplate)
    {
        return new DynamicChecklist(inOwner, inOwnerKey, inTemplate);
    }
    ///
    /// <summary>
    /// Returns a list of all DynamicChecklist items that are associated with a given reference object -
    /// for example all checklists associated with a certain subject in an investigation.
    /// </summary>
    ///
    ///
    /// <param name="inConnMgr">    Manager for in connection.</param>
    /// <param name="inOwner">      The owner.</param>
    /// <param name="inOwnerKey">   The owner key.</param>
    /// <param name="inRefOwner">   The reference owner.</param>
    /// <param name="inRefKey">     The reference key.</param>
    ///
    /// <returns>
    /// The dynamic checklist by reference.
    /// </returns>
    ///
    /// <seealso cref="M:HQ.DynamicChecklist.CreateDynamicChecklist(ConnMgr,PrimaryKey,DataTable,DataTable)"/>
    public static async Task<List<DynamicChecklist>> GetDynamicChecklistByReference(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, 
                                                                                    PrimaryKey.EOwner inRefOwner, PrimaryKey inRefKey)
    {
        // All four columns must match, so this returns only items filed under both this owner and
        // this reference.
        string sql = "SELECT PK_Index FROM checklist WHERE FO_Item=@FO_Item AND FK_Item=@FK_Item AND RefOwner=@RefOwner AND RefKey=@RefKey";
        Query q = new Query(inConnMgr, sql, "checklist");
        q.AddInputParameter("@FO_Item", (int)inOwner);
        q.AddInputParameter("@FK_Item", inOwnerKey);
        q.AddInputParameter("@RefOwner", (int)inRefOwner);
        q.AddInputParameter("@RefKey", inRefKey);
        DataTable dt = await q.RunAsync();
        q.Close();
        List<DynamicChecklist> ret = new List<DynamicChecklist>();
        foreach (DataRow dr in dt.Rows)
        {
            // Each row is loaded with its own queries because null tables are passed to Load. That
            // costs one or more round trips per item.
            PrimaryKey key = new PrimaryKey(dr);
            DynamicChecklist cl = new DynamicChecklist(key);
            await cl.Load(inConnMgr, null, null);
            ret.Add(cl);
        }

        return ret;
    }


    ///
    /// <summary>
    /// Load the specified checklist information into this class instance.  Load will
    /// usually load the requested Checklist by executing its own queries.  If dataset are provided in 
    /// the parameters, those datasets will be used instead.  This is typically used when a large amount of
    /// initialization is being performed, so multiple queries are not executed.
    /// </summary>
    ///
    ///
    /// <param name="inConnMgr">        The in conn manager.</param>
    /// <param name="inChecklistDT">    The in Checklist database table.</param>
    /// <param name="inTemplateDT">     The in template database table.</param>
    ///
    /// <returns>
    /// A Task.
    /// </returns>
    ///
    private async Task Load(ConnMgr inConnMgr, DataTable inChecklistDT, DataTable inTemplateDT)
    {
        // With no preloaded table, this item fetches its own row, assigned user name and base item
        // link.
        if (inChecklistDT == null)
        {
            // The LEFT JOINs keep items with no assigned user or no checklist_deps row. FullName
            // and BaseItem then come back null, which Update checks for.
            string sql = "SELECT checklist.*, users.FullName, checklist_deps.BaseItem FROM checklist LEFT JOIN users ON checklist.FK_Assigned=users.PK_Index " +
                        "LEFT JOIN checklist_deps ON checklist_deps.DepItem=checklist.PK_Index WHERE checklist." + PrimaryKey.WhereClause;
            Query q = new Query(inConnMgr, sql, "checklist");
            ChecklistKey.AddWhereParms(q);
            DataTable dt = await q.RunAsync();
            q.Close();
            // No matching row leaves the instance holding only its key.
            if (dt.Rows.Count == 0)
            {
                return;
            }
            DataRow dr = dt.Rows[0];
            Update(dr);
            // inTemplateDT may be null here, in which case the template is left to load its own
            // data.
            if (TemplateKey != null)
            {
                Template = new DynamicChecklistTemplate(inConnMgr, TemplateKey, inTemplateDT);
            }


        }
        else
        {
            // This is a linear scan of the shared table, done once per item. Loading a checklist
            // of n rows this way touches about n*n rows; 50 items means about 2,500 comparisons.
            foreach (DataRow row in inChecklistDT.Rows)
            {
                long pk_index = (long)row["PK_Index"];        // matching key
                // Only the first row with this key is used. If no row matches, the instance keeps
                // its defaults.
                if (ChecklistKey == pk_index)
                {
                    Update(row);
                    if (TemplateKey != null)
                    {
                        Template = new DynamicChecklistTemplate(inConnMgr, TemplateKey, inTemplateDT);
                    }

                    return;
                }
            }
        }
    }

    ///
    /// <summary>
    /// Updates this checklist item from the given row.
    /// </summary>
    ///
    ///
    /// <param name="row">  The row.</param>
    ///
    public void Update(DataRow row)
    {
        ItemOwner = (PrimaryKey.EOwner)(int)row["FO_Item"];
        ItemKey = new PrimaryKey(row, "FK_Item");
        // Nullable columns are read only when present. A null column leaves the current value
        // untouched rather than clearing it, so reusing an instance for a different row can keep
        // stale values.
        if (!row.IsNull("FK_CLTemplate"))
        {
            TemplateKey = new PrimaryKey(row, "FK_CLTemplate");
        }
        // BaseItem comes from the checklist_deps join and names the item this one depends on. It
        // is stored as DependentKey, which GetChecklist uses to nest items.
        if (!row.IsNull("BaseItem"))
        {
            DependentKey = new PrimaryKey(row, "BaseItem");
        }
        // Status is read as a byte, so the column must hold values that fit one. All EStatus
        // values (0 to 200) do.
        Status = (EStatus)(byte)row["Status"];
        Comments = row["Comments"] as string;
        CustomName = row["CustomName"] as string;
        if (!row.IsNull("DateCompleted"))
        {
            Completed = (DateTime)row["DateCompleted"];
        }

        if (!row.IsNull("DueDate"))
        {
            DueDate = (DateTime)row["DueDate"];
        }

        // The user name is read only together with an assigned user. It comes from the users join
        // and can still be null if the user row is gone.
        if (!row.IsNull("FK_Assigned"))
        {
            AssignedUser = new PrimaryKey(row, "FK_Assigned");
            AssignedUserName = row["FullName"] as string;


        }

    }
    ///
    /// <summary>
    /// Returns a descriptive string of the checklist item - either the CustomName, if specified,
    /// or the name of the template item.
    /// </summary>
    ///
    ///
    /// <value>
    /// The name.
    /// </value>
    ///
    public string Name
    {
        get
        {
            // A custom name, even an empty one, takes precedence over the template name.
            if (CustomName != null)
            {
                return (CustomName);
            }
            if (Template != null)
            {
                return (Template.Name);
            }
            return ("");

        }


    }
    ///
    /// <summary>
    /// Assigns a user to this checklist item, and logs the action in the event log.
    /// </summary>
    ///
    ///
    /// <param name="inConnMgr">        Manager for in connection.</param>
    /// <param name="inUserKey">        Identifier for the in user.</param>
    /// <param name="inUserName">       Name of the in user.</param>
    /// <param name="inComments">       The in comments.</param>
    /// <param name="inOwnerDescr">     (Optional) Description of the in owner.</param>
    ///
    public async Task AssignUser(ConnMgr inConnMgr, PrimaryKey inUserKey, string inUserName, string inComments, string inOwnerDescr = null)
    {
        AssignedUser = inUserKey;
        AssignedUserName = inUserName;
        // The name is looked up only when the caller did not supply one. Passing a null key clears
        // the assignment and skips the lookup.
        if (AssignedUserName == null && AssignedUser != null)
        {
            AssignedUserName = Query.QuickQuery(inConnMgr, AssignedUser, "users", "FullName", (string)null);
        }

        // Comments are overwritten with inComments here, but the in-memory Comments property is
        // not changed.
        string sql = "UPDATE checklist SET FK_Assigned=@FK_Assigned, Comments=@Comments WHERE " + PrimaryKey.WhereClause;
        NonQuery q = new NonQuery(inConnMgr, sql);
        ChecklistKey.AddWhereParms(q);
        q.AddInputParameter("@FK_Assigned", AssignedUser);
        q.AddInputParameter("@Comments", inComments);
        await q.RunAsync();
        q.Close();
        // The assignment event is logged only when a user is assigned, never when the assignment
        // is cleared.
        if (inUserKey != null)
        {
            Event ev = new Event(User.EUserEvents.eAssignedToChecklistItem, inUserKey);
            // The event carries the owner description rather than the checklist comments, and it
            // is linked back to this item through its key.
            ev.Comments = inOwnerDescr;
            ev.SetForeignKey(ChecklistKey, PrimaryKey.EOwner.eChecklistItem);
            ev.Save(inConnMgr);
        }
    }
    ///
    /// <summary>
    /// Sets comments on the checklist item
    /// </summary>
    ///
    ///
    /// <param name="inConnMgr">    Manager for in connection.</param>
    /// <param name="inComments">   The in comments.</param>
    ///
    public async Task SetComments(ConnMgr inConnMgr, string inComments)
    {
        Comments = inComments;

        string sql = "UPDATE checklist SET Comments=@Comments WHERE " + PrimaryKey.WhereClause;
        NonQuery q = new NonQuery(inConnMgr, sql);
        ChecklistKey.AddWhereParms(q);
        q.AddInputParameter("@Comments", inComments);
        await q.RunAsync();
        q.Close();
    }

    ///
    /// <summary>
    /// Sets custom name.
    /// </summary>
    ///
    ///
    /// <param name="inConnMgr">    Manager for in connection.</param>
    /// <param name="inName">       Name of the in.</param>
    ///
    public void SetCustomName(ConnMgr inConnMgr, string inName)
    {
        CustomName = inName;
        // An unsaved item keeps the name only in memory. CreateCustomChecklistItem relies on this,
        // calling this before its INSERT and then writing the name there.
        if(ChecklistKey == null)
        {
            return;
        }
        string sql = "UPDATE checklist SET CustomName=@CustomName WHERE " + PrimaryKey.WhereClause;
        NonQuery q = new NonQuery(inConnMgr, sql);
        ChecklistKey.AddWhereParms(q);
        q.AddInputParameter("@CustomName", inName);
        q.Run();
        q.Close();

    }

    ///
    /// <summary>
    /// Sets a reference.
    /// </summary>
    ///
    ///
    /// <param name="inConnMgr">    Manager for in connection.</param>
    /// <param name="inRefOwner">   The in reference owner.</param>
    /// <param name="inRefKey">     The in reference key.</param>
    ///
    public void SetReference(ConnMgr inConnMgr, PrimaryKey.EOwner inRefOwner, PrimaryKey inRefKey)
    {
        RefOwner = inRefOwner;
        RefKey = inRefKey;
        // As with the custom name, an unsaved item only records the reference in memory.
        if(ChecklistKey == null)
        {
            return;
        }
        string sql = "UPDATE checklist SET RefOwner=@RefOwner, RefKey=@RefKey WHERE " + PrimaryKey.WhereClause;
        NonQuery q = new NonQuery(inConnMgr, sql);
        ChecklistKey.AddWhereParms(q);
        q.AddInputParameter("@RefOwner", (int)inRefOwner);
        q.AddInputParameter("@RefKey", inRefKey);
        q.Run();
        q.Close();
    }
    ///
    /// <summary>
    /// Sets due date.
    /// </summary>
    ///
    ///
    /// <param name="inConnMgr">    Manager for in connection.</param>
    /// <param name="inDueDate">    The in due date.</param>
    /// <param name="inComments">   The in comments.</param>
    ///
    public Task SetDueDate(ConnMgr inConnMgr, DateTime? inDueDate)
    {
        // Callers that give no comments keep the item's own.
        return SetDueDate(inConnMgr, inDueDate, Comments);
    }

    public async Task SetDueDate(ConnMgr inConnMgr, DateTime? inDueDate, string inComments)
    {
        // A null due date clears the stored value. Comments are replaced with inComments in the
        // database only.
        DueDate = inDueDate;
        string sql = "UPDATE checklist SET DueDate=@DueDate, Comments=@Comments WHERE " + PrimaryKey.WhereClause;
        NonQuery q = new NonQuery(inConnMgr, sql);
        ChecklistKey.AddWhereParms(q);
        q.AddInputParameter("@DueDate", inDueDate);
        q.AddInputParameter("@Comments", inComments);
        await q.RunAsync();
        q.Close();
    }

    ///
    /// <summary>
    /// Sets a status change for a checklist item and logs a change in the event log.  Also, if the status was successfully changed
    /// the CreateDependentItems function is called to schedule any checklist items dependent upon the newly changed item.
    /// </summary>
    ///
    ///
    /// <param name="inConnMgr">    Manager for in connection.</param>
    /// <param name="inStatus">     The in status.</param>
    /// <param name="inComments">   The in comments.</param>
    ///
    /// <returns>
    /// The newly created dependent items, or null if the status did not change.
    /// </returns>
    ///
    public async Task<List<DynamicChecklist>> SetStatus(ConnMgr inConnMgr, EStatus inStatus, string inComments)
    {
        // Setting the same status again does nothing. It writes nothing, logs nothing and creates
        // no dependents, and callers see null.
        if (Status == inStatus)
        {
            return null;
        }

        Status = inStatus;
        string sql = "UPDATE checklist SET Status=@Status, DateCompleted=@DateCompleted, Comments=@Comments WHERE " + PrimaryKey.WhereClause;
        NonQuery q = new NonQuery(inConnMgr, sql);
        ChecklistKey.AddWhereParms(q);
        q.AddInputParameter("@Status", (int)inStatus);
        q.AddInputParameter("@Comments", inComments);
        // The completion time is stamped only for eComplete. Any other status clears
        // DateCompleted, so reopening an item erases when it was finished.
        if (inStatus == EStatus.eComplete)
        {
            q.AddInputParameter("@DateCompleted", DateTime.Now);
        }
        else
        {
            ((QueryBase)q).AddInputParameter("@DateCompleted", (PrimaryKey)null);
        }
        await q.RunAsync();
        q.Close();
        // Dependent items are created on every status change, not only on completion. Which
        // templates apply is decided by LoadTemplatesForDependentItem for this item key.
        return await CreateDependentItems(inConnMgr, ItemOwner, ItemKey, ChecklistKey); 

    }
    ///
    /// <summary>
    /// Associates the dependent.
    /// </summary>
    ///
    ///
    /// <param name="inDep">    The in dep.</param>
    ///
    public void AssociateDependent(DynamicChecklist inDep)
    {
        // Only the first association is kept. Later calls are ignored so an existing link is not
        // replaced.
        if (Dependent != null)
        {
            return;
        }
        Dependent = inDep;
        DependentKey = inDep.ChecklistKey;
    }
    ///
    /// <summary>
    /// Create a checklist item that is custom to a given subject or item, and is associated with an optional base checklist item (one that is dependent upon an automated item).
    /// </summary>
    ///
    ///
    /// <param name="inConnMgr">    Manager for in connection.</param>
    /// <param name="inOwner">      The in owner.</param>
    /// <param name="inOwnerKey">   The in owner key.</param>
    /// <param name="inName">       Name of the in.</param>
    /// <param name="inTemplate">   The in template.</param>
    /// <param name="inBaseItem">   The optional base item.</param>
    ///
    /// <returns>
    /// The newly created DynamicChecklist item.
    /// </returns>
    ///
    public static async Task<DynamicChecklist> CreateCustomChecklistItem(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey,
                                                                         string inName, 
                                                                         DynamicChecklistTemplate inTemplate = null, DynamicChecklist inBaseItem = null,
                                                                         PrimaryKey.EOwner RefOwner=PrimaryKey.EOwner.eUnknown, PrimaryKey RefKey=null)
    {
        // The name is set before the INSERT while ChecklistKey is still null, so SetCustomName
        // only stores it in memory.
        DynamicChecklist cl = CreateDynamicChecklist(inOwner, inOwnerKey, inTemplate);
        cl.SetCustomName(inConnMgr, inName);
        string sql = "INSERT checklist SET FK_CLTemplate=@FK_CLTemplate, FO_Item=@FO_Item, FK_Item=@FK_Item, CustomName=@CustomName," +
                                                "Status=@Status, Comments=@Comments, DateCompleted=@DateCompleted, DueDate=@DueDate, " +
                                                "FK_Assigned=@FK_Assigned,RefOwner=@RefOwner, RefKey=@RefKey";
        NonQuery q = new NonQuery(inConnMgr, sql);
        q.AddInputParameter("@FK_CLTemplate", cl.TemplateKey);
        q.AddInputParameter("@FK_Item", cl.ItemKey);
        q.AddInputParameter("@FO_Item", (int)cl.ItemOwner);
        q.AddInputParameter("@CustomName", inName);
        q.AddInputParameter("@Status", (int)cl.Status);
        q.AddInputParameter("@Comments", cl.Comments);
        q.AddInputParameter("@DateCompleted", cl.Completed);
        q.AddInputParameter("@DueDate", cl.DueDate);
        q.AddInputParameter("@FK_Assigned", cl.AssignedUser);
        q.AddInputParameter("@DateAdded", DateTime.Now);
        q.AddInputParameter("@RefOwner", (int)RefOwner);
        q.AddInputParameter("@RefKey", RefKey);
        // The key returned by the insert becomes the identity used by all later updates on this
        // item.
        cl.ChecklistKey = await q.RunAsync(cl.ChecklistKey);
        // The dependency row links the new item to its base. GetChecklist and Load read that link
        // back as BaseItem.
        if (inBaseItem != null)
        {
            string sql2 = "INSERT checklist_deps SET BaseItem=@BaseItem, DepItem=@DepItem";
            q.Reset(sql2);
            q.AddInputParameter("@BaseItem", inBaseItem.ChecklistKey);
            q.AddInputParameter("@DepItem", cl.ChecklistKey);
            cl.DependentKey = await q.RunAsync(cl.DependentKey);
        }
        q.Close();

        return cl;
    }
    ///
    /// <summary>
    /// Returns a data table containing all checklist templates that are associated with durrent checklist items,
    /// given a table of checklist item rows.
    /// </summary>
    ///
    ///
    /// <param name="inConnMgr">    Manager for in connection.</param>
    /// <param name="dt">           The database table.</param>
    ///
    /// <returns>
    /// A Task&lt;DataTable&gt;
    /// </returns>
    ///
    public static async Task<DataTable> GetTemplates(ConnMgr inConnMgr, DataTable dt)
    {
        // An empty input table gives null rather than an empty table. Callers pass the result on,
        // and Load accepts null and lets each template load itself.
        if (dt.Rows.Count == 0)
        {
            return null;
        }
        string ids = PrimaryKey.BuildList("FK_CLTemplate", dt);
        // A list this short is treated as holding no template keys, for example when every row has
        // a null FK_CLTemplate.
        if (ids.Length <= 2)
        {
            return null;
        }
        string sql = "SELECT * FROM checklist_templates WHERE PK_Index IN " + ids;
        Query q = new Query(inConnMgr, sql, "checklist_templates");
        DataTable tempDT = await q.RunAsync();
        q.Close();
        return tempDT;
    }
    ///
    /// <summary>
    /// Returns a loaded list of DynamicChecklist items for a given checklist item owner/key.
    /// </summary>
    ///
    ///
    /// <param name="inConnMgr">        The in conn manager.</param>
    /// <param name="inItemOwner">      The item owner.</param>
    /// <param name="inItemKey">        The item key.</param>
    /// <param name="inFlat">           true if the checklist is flat (no dependencies).</param>
    ///
    /// <returns>
    /// List of the DynamicChecklist items.
    /// </returns>
    ///
    public static async Task<List<DynamicChecklist>> GetChecklist(ConnMgr inConnMgr, PrimaryKey.EOwner inItemOwner, PrimaryKey inItemKey, bool inFlat)
    {
        List<DynamicChecklist> cls = new List<DynamicChecklist>();
        string sql = "SELECT checklist.*, users.FullName, checklist_deps.BaseItem FROM checklist LEFT JOIN users ON checklist.FK_Assigned=users.PK_Index LEFT JOIN checklist_deps ON checklist_deps.DepItem=checklist.PK_Index WHERE FK_Item=@FK_Item AND FO_Item=@FO_Item";
        Query q = new Query(inConnMgr, sql, "checklist");
        q.AddInputParameter("@FO_Item", (int)inItemOwner);
        q.AddInputParameter("@FK_Item", inItemKey);
        DataTable dt = await q.RunAsync();
        q.Close();
        // Templates for all rows are fetched in one query and shared, so each item does not query
        // its own template.
        DataTable tempDT = await GetTemplates(inConnMgr, dt);
        foreach (DataRow row in dt.Rows)
        {
            DynamicChecklist cl = await CreateDynamicChecklist(inConnMgr, new PrimaryKey(row), dt, tempDT);

            cls.Add(cl);
        }
        // A flat list returns every item at the top level, with no nesting.
        if (inFlat)
        {
            return cls;
        }
        List<DynamicChecklist> ret = new List<DynamicChecklist>();
        int i = 0;
        while (i < cls.Count)
        {
            DynamicChecklist cl1 = cls[i++] as DynamicChecklist;
            // Items with no base item always stay at the top level.
            if (cl1.DependentKey == null)
            {
                ret.Add(cl1);
            }
            else
            {
                bool found = false;
                foreach (DynamicChecklist cl2 in cls)
                {
                    // An item whose base is in the same checklist gets that base object attached
                    // as Dependent and is left out of the top level. It is then reachable only
                    // through that link.
                    if (cl1.DependentKey == cl2.ChecklistKey)
                    {
                        found = true;
                        cl1.Dependent = cl2;
                        break;
                    }
                }
                // If the base belongs to another owner or was not loaded, the item stays at the
                // top level so it is not lost.
                if (!found)
                {
                    ret.Add(cl1);
                }
            }
        }
        return ret;
    }
    ///
    /// <summary>
    /// Creates the initial checklist for a particular item owner/key.  This is more efficient than calling
    /// GetChecklist first because it does not execute so many unneccssary queries.
    /// </summary>
    ///
    ///
    /// <param name="inConnMgr">        The current connection manager.</param>
    /// <param name="inItemOwner">      The item owner.</param>
    /// <param name="inItemKey">        The item key.</param>
    ///
    /// <returns>
    /// List of checklist items as DynamicChecklist objects.
    /// </returns>
    ///
    public static async Task<List<DynamicChecklist>> CreateInitialChecklist(ConnMgr inConnMgr, PrimaryKey.EOwner inItemOwner, PrimaryKey inItemKey)
    {
        // Templates are loaded and inserted in one pass with no base item, so every created item
        // is top level.
        List<DynamicChecklistTemplate> templates = await DynamicChecklistTemplate.LoadTemplates(inConnMgr, inItemOwner, inItemKey, true);
        List<DynamicChecklist> cls = await InstatiateTemplates(inConnMgr, templates, inItemOwner, inItemKey, null, null, null);
        // Test series items are then aligned with any existing checklist on the related
        // sch_polygraph record.
        cls = await MergeDuplicateItems(inConnMgr, cls, inItemOwner, inItemKey);
        return cls;
    }
    ///
    /// <summary>
    /// Merge items that may already exist on the primary checklist but that are duplicates now that reuse tests are looking
    /// at what already exists.
    /// </summary>
    ///
    ///
    /// <param name="inConnMgr">        The current connection manager.</param>
    /// <param name="cls">              List of existing checklist items.</param>
    /// <param name="inItemOwner">      The item owner.</param>
    /// <param name="inItemKey">        The item key.</param>
    ///
    /// <returns>
    /// A Task.
    /// </returns>
    ///
    private static async Task<List<DynamicChecklist>> MergeDuplicateItems(ConnMgr inConnMgr, List<DynamicChecklist> cls, PrimaryKey.EOwner inItemOwner, PrimaryKey inItemKey)
    {
        // With nothing newly created there is nothing to align.
        if (cls.Count == 0)
        {
            return cls;
        }
        switch (inItemOwner)
        {
            // Only test series owners are merged. Every other owner returns the list unchanged.
            case PrimaryKey.EOwner.eTestSeries:
            {
                // load up existing test series checklist
                PrimaryKey schPolyKey = await Query.QuickQueryAsync(inConnMgr, "FK_TestSeries", inItemKey, "sch_polygraph", "PK_Index", (PrimaryKey)null);
                // A test series with no sch_polygraph row has no earlier checklist to copy from.
                if (schPolyKey == null)
                {
                    return cls;
                }
                // The flat form is used so every existing item is compared, including nested
                // dependents.
                List<DynamicChecklist> subClist = await GetChecklist(inConnMgr, PrimaryKey.EOwner.eSchPolygraph, schPolyKey, true);
                if (subClist == null || subClist.Count == 0)
                {
                    return cls;
                }
                // we have the list first, now loop through and do the merge.
                List<DynamicChecklist> tcls = new List<DynamicChecklist>(cls);
                foreach (DynamicChecklist subCl in subClist)
                {
                    foreach (DynamicChecklist cl in tcls)
                    {
                        // Items match only by template. Custom items with no template never match.
                        if (subCl.TemplateKey != null && subCl.TemplateKey == cl.TemplateKey)
                        {
                            // The existing item's status is copied onto the new one. Any
                            // dependents this triggers are added so later matches can reach them.
                            List<DynamicChecklist> newDeps = await cl.SetStatus(inConnMgr, subCl.Status, cl.Comments);
                            if (newDeps != null && newDeps.Count > 0)
                            {
                                tcls.AddRange(newDeps);
                                foreach (DynamicChecklist newDep in newDeps)
                                {
                                    newDep.AssociateDependent(cl);
                                }
                            }
                            // The break ends the inner loop right after tcls may have grown, so
                            // the changed list is never enumerated further. It also means each
                            // existing item updates at most one new item.
                            break;
                        }
                    }
                }

                break;
            }
        }
        return cls;
    }
    ///
    /// <summary>
    /// High level template loader and instantiation, returns DynamicChecklist for each template instantiated after checking to see if the template
    /// qualifies this owner/key for the template.
    /// </summary>
    ///
    ///
    /// <param name="inConnMgr">        Manager for in connection.</param>
    /// <param name="templates">        The templates.</param>
    /// <param name="inItemOwner">      The in item owner.</param>
    /// <param name="inItemKey">        The in item key.</param>
    /// <param name="inBaseItemKey">    Optional, The in base item key.</param>
    ///
    /// <returns>
    /// A Task&lt;List&lt;DynamicChecklist&gt;&gt;
    /// </returns>
    ///
    private static async Task<List<DynamicChecklist>> InstatiateTemplates(ConnMgr inConnMgr, List<DynamicChecklistTemplate> templates, 
                                                                          PrimaryKey.EOwner inItemOwner, PrimaryKey inItemKey,
                                                                          PrimaryKey inBaseItemKey, DataTable inChecklistDT, DataTable inTempDT)
    {        
        List<DynamicChecklist> cls = new List<DynamicChecklist>();
        if(templates == null)
        {
            return cls;
        }

        // The base item is loaded so its owner can stand in when no owner key was given.
        DynamicChecklist baseItem = null;
        if (inBaseItemKey != null)
        {
            baseItem = await CreateDynamicChecklist(inConnMgr, inBaseItemKey, inChecklistDT, inTempDT);
        }
        if(inItemKey == null && baseItem != null)
        {
            inItemOwner = baseItem.ItemOwner;
            inItemKey = baseItem.ItemKey;
        }
        // Without an owner key nothing can be filed, so no rows are written.
        if(inItemKey == null)
        {
            return cls;
        }
        string sql = "INSERT checklist SET FK_CLTemplate=@FK_CLTemplate, FO_Item=@FO_Item, FK_Item=@FK_Item," +
                                                "Status=@Status, Comments=@Comments, DateCompleted=@DateCompleted, DueDate=@DueDate, " +
                                                "FK_Assigned=@FK_Assigned";
        NonQuery q = new NonQuery(inConnMgr);
        DataTable curdeps = null;
        
        // load up dependency list for this checklist item, excluding closed items on the dependent items.
        if (inBaseItemKey != null)
        {
            // Templates already instantiated as still-open dependents of this base are found here.
            // Status values below eUnused (100) count as open, so closed or unused dependents do
            // not block a new one.
            string sql5 = "SELECT FK_CLTemplate FROM checklist_deps INNER JOIN checklist ON checklist_deps.DepItem=checklist.PK_Index WHERE BaseItem=@BaseItem " +
                "AND FK_CLTemplate IS NOT NULL AND Status<@ClosedStatus";
            Query nq = new Query(inConnMgr, sql5, "checklist_deps");
            nq.AddInputParameter("@BaseItem", inBaseItemKey);
            nq.AddInputParameter("@ClosedStatus", (int)EStatus.eUnused);
            curdeps = await nq.RunAsync();
            nq.Close();
            // An empty result is turned into null so the per-template check below is skipped
            // entirely.
            if (curdeps.Rows.Count == 0)
            {
                curdeps = null;
            }
        }
        foreach (DynamicChecklistTemplate template in templates)
        {
            if (curdeps != null)
            {
                bool skip = false;
                foreach (DataRow row in curdeps.Rows)
                {
                    // A template that already has an open dependent under this base is skipped, so
                    // repeated status changes do not pile up duplicate items.
                    if(template.Key == (long)row["FK_CLTemplate"])
                    {
                        skip = true;
                        break;
                    }
                }
                if(skip)
                {
                    continue;
                }
            }
            DynamicChecklist cl = CreateDynamicChecklist(inItemOwner, inItemKey, template);

            cls.Add(cl);


            q.Reset(sql);
            q.AddInputParameter("@FK_CLTemplate", cl.TemplateKey);
            q.AddInputParameter("@FO_Item", (int)cl.ItemOwner);
            q.AddInputParameter("@FK_Item", cl.ItemKey);
            q.AddInputParameter("@Status", (int)cl.Status);
            q.AddInputParameter("@Comments", cl.Comments);
            q.AddInputParameter("@DateCompleted", cl.Completed);
            q.AddInputParameter("@DueDate", cl.DueDate);
            q.AddInputParameter("@FK_Assigned", cl.AssignedUser);
            q.AddInputParameter("@DateAdded", DateTime.Now);
            // The row is inserted before the due date is computed, so ComputeDueDate sees an item
            // with a real key and owner.
            cl.ChecklistKey = await q.RunAsync(cl.ChecklistKey);
            // The link row is written only for dependents. It ties each new item to the base whose
            // status change created it.
            if(baseItem != null)
            {
                string sql2 = "INSERT checklist_deps SET BaseITem=@BaseItem, DepItem=@DepItem";
                q.Reset(sql2);
                q.AddInputParameter("@BaseItem", inBaseItemKey);
                q.AddInputParameter("@DepItem", cl.ChecklistKey);
                cl.DependentKey = await q.RunAsync(cl.DependentKey);

            }
            // compute the due date if needed
            DateTime? dueDate = await template.ComputeDueDate(inConnMgr, cl);
            // The due date is written back in a second update only when it differs from the
            // freshly created value, which starts out null.
            if(dueDate != cl.DueDate)
            {
                cl.DueDate = dueDate;
                q.Reset("UPDATE checklist SET DueDate=@DueDate WHERE " + PrimaryKey.WhereClause);
                cl.ChecklistKey.AddWhereParms(q);
                q.AddInputParameter("@DueDate", cl.DueDate);
                await q.RunAsync();
            }
            

        }
        q.Close();
        return cls;
    }

    ///
    /// <summary>
    /// Create dependent checklist for the given owner, key, and template, and saves them in the checklist.
    /// </summary>
    ///
    ///
    /// <param name="inConnMgr">            Manager for in connection.</param>
    /// <param name="inChecklistKey">   The checklist key.</param>
    /// <param name="inItemOwner">      The item owner.</param>
    /// <param name="inItemKey">        The item key.</param>
    ///
    /// <returns>
    /// The dependent items.
    /// </returns>
    ///
    public static async Task<List<DynamicChecklist>> CreateDependentItems(ConnMgr inConnMgr, PrimaryKey.EOwner inItemOwner, PrimaryKey inItemKey,
                                                                            PrimaryKey inChecklistKey)
    {
        // Templates are chosen by the base item key. The new items are filed under the given
        // owner, or under the base item's owner when no owner key is given.
        List<DynamicChecklistTemplate> templates = await DynamicChecklistTemplate.LoadTemplatesForDependentItem(inConnMgr, inChecklistKey);
        return await InstatiateTemplates(inConnMgr, templates, inItemOwner, inItemKey, inChecklistKey, null, null);
    }

    ///
    /// <summary>
    /// Encapsulates the checklist autocomplete code that can be shared between the Tasks Screen
    /// and the automatic checklist code in ImportCommon.
    /// </summary>
    ///
    ///
    /// <param name="inConnMgr">    Manager for conn.</param>
    /// <param name="inTarget">     The target.</param>
    /// <param name="inEventCode">  Descriptor for the event.</param>
    /// <param name="inDetailType"> Type of the detail.</param>
    /// <param name="inDetailKey">  The detail key.</param>
    /// <param name="inComments">   The comments.</param>
    ///
    /// <returns>
    /// A Task.
    /// </returns>
    ///
    public static async Task AutomateChecklist(ConnMgr inConnMgr, PrimaryKey.EOwner inTarget, uint inEventCode, PrimaryKey.EOwner inDetailType,
                                               PrimaryKey inDetailKey, string inComments)
    {
        // Each matching rule names a template and the status to apply when this event occurs for
        // this target and detail.
        string sql = "SELECT FK_ChecklistTemplate, NewStatus FROM checklist_autocomplete WHERE Target=@Target AND EventCode=@EventCode AND DetailType=@DetailType AND DetailKey=@DetailKey";
        Query q = new Query(inConnMgr, sql, "checklist_autocomplete");
        q.AddInputParameter("@Target", (object)inTarget);
        q.AddInputParameter("@EventCode", inEventCode);
        q.AddInputParameter("@DetailType", (object)inDetailType);
        q.AddInputParameter("@DetailKey", inDetailKey);
        DataTable dt = await q.RunAsync();
        NonQuery nq = new NonQuery(inConnMgr);
        sql = "UPDATE checklist SET Status=@Status, Comments=@Comments WHERE " + PrimaryKey.WhereClause;
        string sql2 = "SELECT PK_Index, FO_Item, FK_Item FROM checklist WHERE FK_CLTemplate=@FK_CLTemplate AND Status=@Status";
        string sql3 = "SELECT PK_Index, FO_Item, FK_Item FROM checklist WHERE FK_CLTemplate=@FK_CLTemplate AND Status<>@Status";
        // Rules run in order. Each one updates every checklist row of its template across all
        // owners, not only rows tied to the event's detail.
        foreach (DataRow dr in dt.Rows)
        {
            EStatus newStatus = (EStatus)(int)dr["NewStatus"];
            PrimaryKey clKey = new PrimaryKey(dr, "FK_ChecklistTemplate");
            // A rule that sets eIncomplete reopens every item of that template that is not
            // incomplete. Any other rule acts only on items that are still eIncomplete, so items
            // already closed are left alone.
            string usesql = (newStatus == EStatus.eIncomplete) ? sql3 : sql2;
            q.Reset(usesql);
            q.AddInputParameter("@FK_CLTemplate", clKey);
            // This one value feeds both queries. It is the state being matched or excluded, not
            // the new status.
            q.AddInputParameter("@Status", EStatus.eIncomplete);
            dt = await q.RunAsync();
            foreach (DataRow clrow in dt.Rows)
            {
                PrimaryKey key = new PrimaryKey(clrow);
                nq.Reset(sql);
                key.AddWhereParms(nq);
                // DateCompleted is not touched here, unlike SetStatus, so items completed this way
                // carry no completion time.
                nq.AddInputParameter("@Status", newStatus);
                nq.AddInputParameter("@Comments", inComments);
                await nq.RunAsync();
                //if our checklist closed, we may need a new one.
                await DynamicChecklist.CreateDependentItems(inConnMgr, (PrimaryKey.EOwner)(int)clrow["FO_Item"], new PrimaryKey(clrow,"FK_Item"), key);
            }
        }
        q.Close();
        nq.Close();
    }

    ///
    /// <summary>
    /// Values that represent EStatus.IN PROGRESS items are stored in the first half, closed in the 
    /// second half.  you can check if a checklist is closed by testing if the value is at least 100.
    /// Partial is used for one time radio buttons that can be switched to complete, while Unused is
    /// the value used to flag any item which has a result of never being necessary as a condition built in.
    /// </summary>
    ///
    ///
    /// <remarks>
    /// Failed in this context means that something has cancelled the work being done towards the 
    /// completion of the item -- the item should not be considered done, but is either not required, or not appropriiate
    /// given the data we have about the polygraph exam.
    /// </remarks>
    ///
    public enum EStatus
    {
        /// <summary>
        /// Values from 0 upward are in progress, and values of 100 and above are closed. The gaps
        /// of 10 leave room for new states without renumbering stored rows.
        /// </summary>
        eIncomplete,
        ePartial = 10,       // used for radio buttons to indicate partial, but it's changeable.
        eComplete = 20,
        eFailed = 30,
        eOnHold = 40,       // we don't have data on this item yet
        eCancelled = 50,
        /// <summary>
        /// eUnused is the first closed value. Queries compare against it with less-than to find
        /// open items.
        /// </summary>
        eUnused = 100,       // no longer needed/appropriate, but not closed.
        eUnknown = 200,

    };

    ///
    /// <summary>
    /// Static helper function to convert an EStatus enum to a string.
    /// </summary>
    ///
    ///
    /// <param name="inStatus"> The in status.</param>
    ///
    /// <returns>
    /// A string represnting the EStatus
    /// </returns>
    ///
    public static string StatusStr(EStatus inStatus)
    {
        // Drops the leading "e" of the enum name, so eComplete becomes "Complete". This only holds
        // while every member name keeps that prefix.
        return inStatus.ToString().Substring(1);
    }
}
