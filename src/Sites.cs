/*
 * Loads rows from the sites table into Site objects attached to their Contract owners, filtering
 * by overlap with a requested date range and by the caller's view permissions; SiteListItem shows
 * one site as a list-view row. LoadAll fetches sites for several contracts in one query and hands
 * each contract's rows to Load, which checks permissions through Permission.CheckPermission. The
 * single-contract Load runs its own query and walks each permission by hand. Either way each
 * accepted site is added both to the returned list and to its contract.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Collections;

using HQ.Scheduling;

namespace HQ
  {
  /// <summary>
  /// Columns are PIN, site name, owning contract's name and that contract's owner's name, so the
  /// site's Owner and its Owner must be non-null.
  /// </summary>
  public class
SiteListItem
  : ListViewItem
  {
  public
SiteListItem(Site inSite)
  : base(new string[] { inSite.PIN, inSite.Name, inSite.Owner.Name,
    inSite.Owner.Owner.Name })
    {
    mSite = inSite;
    }

  public Site
Site
  {
  get { return mSite; }
  }

  private Site  mSite;
  }

  /******************************************************************/

  /* Sites */

  public class
Site
  : SchedulingElement
  {
  // Names in the sites table
  public const string TableName = "sites";
  public const string cFK_Contracts = "FK_Contracts";
  public const string cFK_Divisions = "FK_Divisions";
  public const string cName = "Name";
  public const string cPIN = "PIN";
  public const string cStatus = "Status";

  public enum
EStatus
  {
  eInactive, eActive
  };

  /// <summary>
  /// Values outside the two enum members fall back to "&lt;unknown&gt;".
  /// </summary>
  public static string
Status(
    EStatus                     inStatus)
  {
  switch (inStatus)
    {
    case EStatus.eInactive:
      return ContractsLocalization.s_Inactive;

    case EStatus.eActive:
      return ContractsLocalization.s_Active;
    }

  return "<unknown>";
  }

  protected
Site(
    DataRow                     inRow,
    ConnMgr                     inConnMgr,
    ArrayList                   inPerms,
    Contract                    inOwner)
  : base(inRow, "Name", inOwner)
    {
    mConnMgr = inConnMgr;
    mPerms = inPerms;

    // site-specific

    mPIN = inRow["PIN"] as string;
    mComments = inRow["Comments"] as string;

    // Null date columns leave the nullable fields unset, so StartDate and EndDate report null.
    if (!inRow.IsNull("StartDate_"))
      mStartDate = (DateTime)inRow["StartDate_"];

    if (!inRow.IsNull("EndDate_"))
      mEndDate = (DateTime)inRow["EndDate_"];

    if (!inRow.IsNull("FK_Divisions"))
      DivisionKey = new
      PrimaryKey(inRow, "FK_Divisions", PrimaryKey.EOwner.eUnknown);
    }

  public string
PIN
  {
  get { return mPIN; }
  }

  public string
Comments
  {
  get { return mComments; }
  }

  public DateTime?
StartDate
  {
  get { return mStartDate; }
  }

  public DateTime?
EndDate
  {
  get { return mEndDate; }
  }

  public void
LoadPosts(
    DataTable                   inDT,
    ArrayList                   inPermRecords)
  {
  Post.Load(inDT, inPermRecords, this);
  }

  /// <summary>
  /// These wrappers pass the sites foreign-key column name to the inherited loading helpers.
  /// </summary>
  public static DataTable
LoadAllRequirements(
    ConnMgr                     inConnMgr)
  {
  return LoadAllRequirements(inConnMgr, "FK_Sites");
  }

  public void
LoadRequirements(
    DataTable                   inDT)
  {
  LoadRequirements(inDT, "FK_Sites");
  }

  public static DataTable
LoadAllRestrictions(
    ConnMgr                     inConnMgr)
  {
  return LoadAllRestrictions(inConnMgr, "FK_Sites");
  }

  public void
LoadRestrictions(
    DataTable                   inDT,
    ArrayList                   inEmployees)
  {
  LoadRestrictions(inDT, "FK_Sites", inEmployees);
  }

  public void
Add(
    Post                        inElement)
  { Elements.Add(inElement); }

  public static ArrayList
LoadAll(
    ConnMgr                     inConnMgr,
    ArrayList                   inPerms,
    ArrayList                   inOwners,
    DateTime                    inStartDate,
    DateTime                    inEndDate)
  {
  // An empty owner list returns early; otherwise the OR group below would be empty and the SQL
  // invalid.
  if (inOwners.Count == 0)
    return new ArrayList(0);

  string                        commandText;

  commandText =
    "SELECT PK_Index,Name,PIN,Comments,FK_Contracts,FK_Divisions"
+   ",StartDate_,EndDate_"
+  " FROM sites";

  commandText +=
    " WHERE (StartDate_ IS NOT NULL AND StartDate_<=@StartDate)"
+   "   AND (EndDate_ IS NULL OR EndDate_>=@EndDate)";

  commandText +=
    "   AND (";

  int                           icntr = 0;

  // With three owners the group reads (FK_Contracts=@FK_Contracts0 OR FK_Contracts=@FK_Contracts1
  // OR FK_Contracts=@FK_Contracts2); the parameter loop below must number them in the same order,
  // also from 0.
  for (icntr = 0; icntr < inOwners.Count; icntr++)
    {
    if (icntr != 0)
      commandText +=
        " OR ";

    commandText +=
        "FK_Contracts=@FK_Contracts" + icntr.ToString();
    }

  commandText +=
    ") ORDER BY Name";

  Query                 query;

  query = new Query(
    inConnMgr,
    commandText,
    "sites",
    false);

  // The bounds are crossed: @StartDate gets the range end and @EndDate the range start, so a row
  // qualifies when it starts on or before the range end and has no end or ends on or after the
  // range start. For a range of day 10 to 20, a site running days 15 to 30 matches, one starting
  // on day 21 does not, and one with no start date never does.
  query.AddInputParameter(
    "@StartDate",
    inEndDate);

  query.AddInputParameter(
    "@EndDate",
    inStartDate);

  icntr = 0;

  // Owners are enumerated as SchedulingElement here but as Contract below, so every entry must be
  // a Contract.
  foreach (SchedulingElement ownr in inOwners)
    query.AddInputParameter(
        "@FK_Contracts" + icntr++.ToString(),
        ownr.Key);

  DataTable                     dt;

  dt = query.Run();
  query.Close();

  ArrayList                     al;

  al = new ArrayList();

  // Rows for all owners come back in one table; Load picks out each owner's rows by FK_Contracts.
  foreach (Contract ownr in inOwners)
    Load(al, dt, inConnMgr, inPerms, ownr);

  return al;
  }

  public static void
Load(
    ArrayList                   ioElements,
    DataTable                   inDT,
    ConnMgr                     inConnMgr,
    ArrayList                   inPerms,
    Contract                    inOwner)
  {
  foreach (DataRow row in inDT.Rows)
    {
    if (inOwner.Key != (long)row["FK_Contracts"])
      continue;

    PrimaryKey                  divKey;

    divKey = row.IsNull("FK_Divisions")
        ? null
        : new PrimaryKey(row, "FK_Divisions",
        PrimaryKey.EOwner.eUnknown);

    // Rows the caller may not view are skipped; the division key, or null, goes to the check
    // alongside the site key and contract.
    if (!HQ.Scheduling.Permission.CheckPermission(
        Permission.EPermissions.eView,
        inPerms,
        new PrimaryKey(row, PrimaryKey.EOwner.eUnknown),
        inOwner,
        PrimaryKey.EOwner.eSite,
        divKey))
      continue;

    Site                        site;

    site = new Site(row, inConnMgr, inPerms, inOwner);

    ioElements.Add(site);

    // Each accepted site is recorded twice: in the caller's list and in the contract's own
    // elements.
    inOwner.Add(site);
    }
  }

  public static
ArrayList Load(
    ConnMgr                     inConnMgr,
    ArrayList                   inPerms,
    Contract                    inOwner,
    DateTime                    inStartDate,
    DateTime                    inEndDate)
  {
  ArrayList                     arrayResult;

  arrayResult = new ArrayList();

  Query                         query;
  string                        querytext;

  // Same overlap filter as LoadAll but for one contract; FK_Contracts is not selected because the
  // owner is already known.
  querytext =
    "SELECT PK_Index,Name,PIN,Comments,FK_Divisions,StartDate_,EndDate_"
+    " FROM sites"
+   " WHERE FK_Contracts=@FK_Contracts"
+   "   AND (StartDate_ IS NOT NULL AND StartDate_<=@StartDate)"
+   "   AND (EndDate_ IS NULL OR EndDate_>=@EndDate)";

  querytext +=
    " ORDER BY Name";

  query = new Query(inConnMgr, querytext, "sites", false);
  query.AddInputParameter("@StartDate", inEndDate);
  query.AddInputParameter("@EndDate", inStartDate);
  query.AddInputParameter("@FK_Contracts", inOwner.Key);

  DataTable                     dt = query.Run();
  query.Close();

  foreach (DataRow row in dt.Rows)
    {
    bool                        viewable = false;
    PrimaryKey                  siteKey;

    siteKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);

    // Permissions without the view bit are skipped. Each permission is matched at the most
    // specific level it names: site, else contract, else client (the contract's Owner), else
    // division (the client's Owner), else AllDivisions. One naming a different site or contract
    // does not fall through to broader levels. The first match creates the site and breaks, so
    // each row yields at most one Site.
    foreach (Permission perm in inPerms)
      {
      if ((perm.Perms & Permission.EPermissions.eView) == 0)
        continue;

      viewable = (perm.Site != null && perm.Site == siteKey);

      if (!viewable && perm.Site == null)
        {
        Contract        ownr;

        ownr = inOwner;

        viewable = (perm.Contract != null
            && perm.Contract == ownr.Key);

        if (!viewable && perm.Contract == null)
          {
          HQ.Client     client;

          // These casts require the contract's Owner to be a Client and the client's Owner a
          // Division; any other type throws InvalidCastException.
          client = (Client)ownr.Owner;

          viewable = (perm.Client != null
              && perm.Client == client.Key);

          if (!viewable && perm.Client == null)
            {
            Division    div;

            div = (Division)client.Owner;

            viewable = (perm.Division != null
                && perm.Division == div.Key);

            if (!viewable && perm.Division == null)
              viewable = perm.AllDivisions;
            }
          }
        }

      if (!viewable)
        continue;

      Site        site;

      site = new Site(row, inConnMgr, inPerms, inOwner);
      arrayResult.Add(site);

      inOwner.Add(site);
      break;
      }
    }

  return arrayResult;
  }

  private ConnMgr                       mConnMgr;
  private ArrayList                     mPerms;

  private string                        mPIN;
  private string                        mComments;
  private Nullable<DateTime>            mStartDate;
  private Nullable<DateTime>            mEndDate;
  }
}
