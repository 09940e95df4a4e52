/*
 * Shows a contract's location tree (sites, posts, shifts and assignments current on a chosen date)
 * beside lists of the tags and patrol routes stored at each level, plus a map of site addresses.
 * LoadLocations builds the tree from one ordered join. Tags, routes and addresses are then fetched
 * per node on demand and cached on the LocInfo nodes, where a null list means not yet loaded.
 * Selecting a node loads that node's and its ancestors' data, then lists items from the node and
 * every ancestor up to the contract. Dragging tags onto a tree node moves them to that level both
 * in memory and in gm_items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;


namespace HQ.Guardsman {
	public partial class PatrolRoutes : Form, MapControl.IShapeDrawingResults {

		/// <summary>
		/// Connection used by every query and update on this form; the constructor sets it before
		/// the first load.
		/// </summary>
		private ConnMgr mConnMgr;
		/// <summary>
		/// Date that decides which sites, posts and shifts appear; it starts as today and changes
		/// only in b_Dates_Click.
		/// </summary>
		private DateTime mDate;
		/// <summary>
		/// Root of the location tree. LoadLocations replaces it, which drops every cached tag,
		/// route and address list held by the old nodes.
		/// </summary>
		private LocInfo mContract;

		/// <summary>
		/// Creates the form, shows it without blocking the caller, and returns the open instance.
		/// </summary>
		public static PatrolRoutes GetPatrolRoutes(ConnMgr inConnMgr, PrimaryKey inContractKey) {
			PatrolRoutes pr = new PatrolRoutes(inConnMgr, inContractKey);
			pr.Show();
			return pr;
		}


		public PatrolRoutes(ConnMgr inConnMgr, PrimaryKey inContractKey) {
			InitializeComponent();
			mapControl1.Setup(inConnMgr);
			mapControl1.StartShapeEditingMode(this);
			new StringSorter(lv_Tags, 0, true);
			new StringSorter(lv_Routes, 0, true);
			////
			mConnMgr = inConnMgr;
			mDate = DateTime.Today;
			// mConnMgr must already be set here, because LoadLocations queries with it and creates
			// mContract, which the next two calls read.
			LoadLocations(inContractKey);
			// Neither load is awaited, so the constructor returns while the contract's tag and
			// route queries may still be running; their lists land on mContract when they finish.
			LoadTagsAsync(mContract);
			LoadRoutesAsync(mContract);
			LoadPatrols();
		}


		/// <summary>
		/// Clears the tree and rebuilds it under a new contract node from a single join. Sites,
		/// posts and shifts are filtered to those current on mDate; assignments carry no date
		/// filter.
		/// </summary>
		protected void LoadLocations(PrimaryKey inContractKey) {
			lv_Sites.Nodes.Clear();
			////
			mContract = new LocInfo(inContractKey, PrimaryKey.EOwner.eContract,
				Query.QuickQuery(mConnMgr, inContractKey, "contracts", "Name", ""));
			mContract.Expand();
			// Image indexes 0 to 4 follow the key order set on il_Locations in
			// InitializeComponent: 0 for the contract, 1 for sites, 2 for posts, 3 for shifts and
			// 4 for assignments.
			mContract.ImageIndex = mContract.SelectedImageIndex = 0;
			lv_Sites.Nodes.Add(mContract);
			////
			Text = "Patrol Routes for " + mContract.Text;
			////
			string sql =
				@"SELECT sch_assignments.PK_Index AS AssignKey, sch_assignments.Name AS AssignName,
					sch_shifts.PK_Index AS ShiftKey, sch_shifts.Name AS ShiftName,
					posts.PK_Index AS PostKey, posts.Name AS PostName,
					sites.PK_Index AS SiteKey, sites.Name AS SiteName,
					contracts.Name AS ContractName
					FROM contracts
					INNER JOIN sites         ON sites.FK_Contracts=contracts.PK_Index
					INNER JOIN posts         ON posts.PK_Index=sites.PK_Index
					INNER JOIN sch_shifts    ON sch_shifts.PK_Index=posts.PK_Index
					INNER JOIN sch_assignments ON sch_assignments.PK_Index=sch_shifts.PK_Index
					WHERE contracts.PK_Index=@ContractKey 
					  AND sites.StartDate_<=@Date AND (sites.EndDate_ IS NULL OR sites.EndDate_>=@Date) 
					  AND posts.StartDate<=@Date AND (posts.EndDate IS NULL OR posts.EndDate>=@Date) 
					  AND sch_shifts.StartDate<=@Date AND (sch_shifts.EndDate IS NULL OR sch_shifts.EndDate>=@Date)
					ORDER BY sites.Name, sites.PK_Index, posts.Name, posts.PK_Index
					  ,sch_shifts.Name, sch_shifts.PK_Index, sch_assignments.Name";
			Query qLocations = new Query(mConnMgr, sql, "contracts");
			qLocations.AddInputParameter("@ContractKey", mContract.Key);
			qLocations.AddInputParameter("@Date", mDate);
			DataTable dt = qLocations.Run();
			qLocations.Close();
			////
			LocInfo site = null, post = null, shift = null;
			// Rows come sorted by site, post and shift, so each group is contiguous, and a node is
			// made only when the key differs from the previous row's. For rows (S1,P1,H1,A1),
			// (S1,P1,H1,A2), (S1,P2,H2,A3), this yields one site with posts P1 and P2, one shift
			// under each, and three assignments.
			foreach (DataRow dr in dt.Rows) {
				var key = new PrimaryKey(dr, "SiteKey", PrimaryKey.EOwner.eUnknown);
				if (site == null || site.Key != key) {
					site = new LocInfo(key, PrimaryKey.EOwner.eSite, dr["SiteName"] as string);
					site.ImageIndex = site.SelectedImageIndex = 1;
					mContract.Nodes.Add(site);
					// Clearing post and shift forces new child nodes under the new site even when
					// the next post key equals one seen under the previous site.
					post = shift = null;
				}
				key = new PrimaryKey(dr, "PostKey", PrimaryKey.EOwner.eUnknown);
				if (post == null || post.Key != key) {
					post = new LocInfo(key, PrimaryKey.EOwner.ePost, dr["PostName"] as string);
					post.ImageIndex = post.SelectedImageIndex = 2;
					site.Nodes.Add(post);
					shift = null;
				}
				key = new PrimaryKey(dr, "ShiftKey", PrimaryKey.EOwner.eUnknown);
				if (shift == null || shift.Key != key) {
					shift = new LocInfo(key, PrimaryKey.EOwner.eShift, dr["ShiftName"] as string);
					shift.ImageIndex = shift.SelectedImageIndex = 3;
					post.Nodes.Add(shift);
				}
				LocInfo assign = new LocInfo(new PrimaryKey(dr, "AssignKey", PrimaryKey.EOwner.eUnknown), 
					PrimaryKey.EOwner.eAssignment, dr["AssignName"] as string);
				assign.ImageIndex = assign.SelectedImageIndex = 4;
				shift.Nodes.Add(assign);
			}
			// Selecting the root raises AfterSelect, which loads and displays the contract's data.
			lv_Sites.SelectedNode = mContract;
		}



		/// <summary>
		/// Returns at once for a node whose Tags are loaded. Otherwise it first recurses on Parent,
		/// so ancestors load top-down, then queries this node's gm_items rows by key and owner
		/// type.
		/// </summary>
		protected async Task LoadTagsAsync(LocInfo inLocation) {
			if (inLocation == null) 
				return;
			if (inLocation.Tags != null)
				return;
			await LoadTagsAsync(inLocation.Parent as LocInfo);
			//// Reload this level.
			string sql = @"SELECT PK_Index, PK_Modified, Barcode, Descr, GPS_Lat, GPS_Lon, Radius, Active
				FROM gm_items WHERE OwnerKey=@OwnerKey AND OwnerType=@OwnerType";
			Query q = new Query(mConnMgr, sql, "gm_items");
			q.AddInputParameter("@OwnerKey", inLocation.Key);
			q.AddInputParameter("@OwnerType", (int)inLocation.Owner);
			DataTable dt = await q.RunAsync();
			q.Close();
			// An empty list still marks the node as loaded, so a node with no tags is not queried
			// again.
			inLocation.Tags = new List<TagInfo>(dt.Rows.Count);
			foreach (DataRow dr in dt.Rows) {
				var tag = new TagInfo(dr, inLocation);
				inLocation.Tags.Add(tag);
			}
		}


		/// <summary>
		/// Ancestors are visited before the loaded check, so every level up to the contract is
		/// walked on each call. Only site nodes query addresses; other levels return without
		/// setting Addresses.
		/// </summary>
		protected async Task LoadAddressesAsync(LocInfo inLocation) {
			if (inLocation == null)
				return;
			await LoadAddressesAsync(inLocation.Parent as LocInfo);
			if (inLocation.Owner != PrimaryKey.EOwner.eSite)
				return;
			if (inLocation.Addresses != null)
				return;
			//// Reload this level.
			string sql = @"SELECT PK_Index, Descr, GPS_Lat, GPS_Lon FROM addresses WHERE FK_Sites=@FK_Sites";
			Query q = new Query(mConnMgr, sql, "addresses");
			q.AddInputParameter("@FK_Sites", inLocation.Key);
			DataTable dt = await q.RunAsync();
			q.Close();
			inLocation.Addresses = new List<POI>(dt.Rows.Count);
			foreach (DataRow dr in dt.Rows) {
				// Addresses without a latitude are skipped, so a site can end with an empty list;
				// a row with a latitude is read as also having a longitude.
				if (!dr.IsNull("GPS_Lat")) {
					POI tag = new POI(new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown), 
						dr["Descr"] as string, (double)dr["GPS_Lat"], (double)dr["GPS_Lon"], POI.EStyle.eSiteAddr);
					inLocation.Addresses.Add(tag);
				}
			}
		}


		/// <summary>
		/// Add the tags of the given node.
		/// </summary>
		private async Task DisplayTags(LocInfo inLocation, LocInfo inSelLocation, bool inShowDependentTags) {
			// Loads on demand, so Tags is not null in the loop below.
			if (inLocation.Tags == null)
				await LoadTagsAsync(inLocation);
			foreach (var tag in inLocation.Tags) {
				// Tags owned by the selected node are black and those from any other level dark
				// blue; this replaces the gray that TagInfo.UpdateItems gives inactive tags.
				tag.ForeColor = (inLocation == inSelLocation) ? Color.Black : Color.DarkBlue;
				if (tag.Active || inShowDependentTags)
					lv_Tags.Items.Add(tag);
			}
		}


		/// <summary>
		/// Depth-first walk: the node's own tags first, then each child subtree in tree order.
		/// </summary>
		private async Task DisplayChildTags(LocInfo inLocation, LocInfo inSelLocation, bool inShowDependentTags) {
			await DisplayTags(inLocation, inSelLocation, inShowDependentTags);
			foreach (LocInfo child in inLocation.Nodes) 
				await DisplayChildTags(child, inSelLocation, inShowDependentTags);
		}


		/// <summary>
		/// //// If inLocation is null use the selected node.
		/// </summary>
		protected async void DisplayTagsAsync(LocInfo inLocation) {
			// Cleared first because every path below only appends.
			lv_Tags.Items.Clear();
			if (inLocation == null) 
				inLocation = lv_Sites.SelectedNode as LocInfo;
			if (inLocation == null)
				return;
			bool showdeptags = b_ShowInactiveTags.Checked;
			// mContract is the tree's root, so its Parent is null and this loop makes one pass
			// that lists the tags of every node in the tree.
			if (b_ShowAllTags.Checked) {
				LocInfo loc = mContract;
				while (loc != null) {
					await DisplayChildTags(loc, inLocation, showdeptags);
					loc = loc.Parent as LocInfo;
				}
			}
			else {
				// Otherwise the selected node and each ancestor add their own tags: selecting a
				// shift lists the shift's, its post's, its site's and the contract's tags, but
				// none from sibling or child nodes.
				LocInfo loc = inLocation;
				while (loc != null) {
					await DisplayTags(loc, inLocation, showdeptags);
					loc = loc.Parent as LocInfo;
				}
			}
		}


		/// <summary>
		/// Same caching rule as LoadTagsAsync, with ancestors walked before the loaded check as in
		/// LoadAddressesAsync; each route row is joined to users to get the creator's name.
		/// </summary>
		protected async Task LoadRoutesAsync(LocInfo inLocation) {
			if (inLocation == null)
				return;
			await LoadRoutesAsync(inLocation.Parent as LocInfo);
			if (inLocation.Routes != null)
				return;
			//// Reload this level.
			string sql = @"SELECT gm_routes.*, users.FullName FROM gm_routes 
				INNER JOIN users ON users.PK_Index=gm_routes.PK_User
				WHERE Owner=@Owner AND OWnerKey=@OwnerKey";
			Query q = new Query(mConnMgr, sql, "addresses");
			q.AddInputParameter("@Owner", (int)inLocation.Owner);
			q.AddInputParameter("@OwnerKey", inLocation.Key);
			DataTable dt = await q.RunAsync();
			q.Close();
			inLocation.Routes = new List<RouteInfo>(dt.Rows.Count);
			foreach (DataRow dr in dt.Rows) {
				var rt = new RouteInfo(dr, inLocation);
				inLocation.Routes.Add(rt);
			}
		}



		/// <summary>
		/// Mirrors DisplayTags for routes: it loads on demand, colors each route by whether the
		/// selected node owns it, and lists routes without eActive only when inShowDependentRoutes
		/// is true.
		/// </summary>
		private async Task DisplayRoutes(LocInfo inLocation, LocInfo inSelLocation, bool inShowDependentRoutes) {
			if (inLocation.Routes == null)
				await LoadRoutesAsync(inLocation);
			foreach (var rt in inLocation.Routes) {
				rt.ForeColor = (inLocation == inSelLocation) ? Color.Black : Color.DarkBlue;
				if (rt.Active || inShowDependentRoutes)
					lv_Routes.Items.Add(rt);
			}
		}


		private async Task DisplayChildRoutes(LocInfo inLocation, LocInfo inSelLocation, bool inShowDependentRoutes) {
			await DisplayRoutes(inLocation, inSelLocation, inShowDependentRoutes);
			foreach (LocInfo child in inLocation.Nodes) 
				await DisplayChildRoutes(child, inSelLocation, inShowDependentRoutes);
		}


		/// <summary>
		/// Same walk as DisplayTagsAsync. With the all-routes toggle on, one pass from the root
		/// covers the whole tree; with it off, the selected node and its ancestors are listed.
		/// </summary>
		protected async void DisplayRoutesAsync(LocInfo inLocation) {
			lv_Routes.Items.Clear();
			if (inLocation == null) 
				inLocation = lv_Sites.SelectedNode as LocInfo;
			if (inLocation == null)
				return;
			bool showdeptags = b_ShowInactiveRoutes.Checked;
			if (b_AllRoutes.Checked) {
				LocInfo loc = mContract;
				while (loc != null) {
					await DisplayChildRoutes(loc, inLocation, showdeptags);
					loc = loc.Parent as LocInfo;
				}
			}
			else {
				LocInfo loc = inLocation;
				while (loc != null) {
					await DisplayRoutes(loc, inLocation, showdeptags);
					loc = loc.Parent as LocInfo;
				}
			}
		}


		protected void LoadPatrols() {



		}



		/// <summary>
		/// Falls back to the contract when nothing is selected, so the result is not null once the
		/// tree is built.
		/// </summary>
		protected LocInfo SelectedLocation {
			get {
				LocInfo li = lv_Sites.SelectedNode as LocInfo;
				if (li == null)
					li = mContract;
				return li;
			}
		}


		/// <summary>
		/// Only site nodes hold addresses, so a post, shift or assignment shows its site's points.
		/// Nodes whose addresses are not loaded yet add nothing, which is why callers await the
		/// address load first.
		/// </summary>
		private void ShowAddresses(LocInfo inLocation) {
			mapControl1.ClearPOIs(false);
			for (LocInfo loc = inLocation; loc != null; loc = loc.Parent as LocInfo) {
				if (loc.Addresses != null) {
					foreach (var adr in loc.Addresses) {
						mapControl1.Add(adr, false);
					}
				}
			}
			mapControl1.LoadMap();
		}


		/// <summary>
		/// The address load starts first and is awaited last, so its query overlaps the tag and
		/// route loads. The display calls are not awaited; they find cached data because the
		/// matching load finished just before each one.
		/// </summary>
		private async void lv_Sites_AfterSelect(object sender, TreeViewEventArgs e) {
			LocInfo li = e.Node as LocInfo;
			var adt = LoadAddressesAsync(li);
			await LoadTagsAsync(li);
			DisplayTagsAsync(li);
			await LoadRoutesAsync(li);
			DisplayRoutesAsync(li);
			await adt;
			ShowAddresses(li);
		}


		/// <summary>
		/// CheckOnClick flips the button before Click is raised, so the redisplay reads the new
		/// state.
		/// </summary>
		private void b_ShowAllTags_Click(object sender, EventArgs e) {
			DisplayTagsAsync(null);
		}


		private void b_ShowInactiveTags_Click(object sender, EventArgs e) {
			DisplayTagsAsync(null);
		}



		/// <summary>
		/// Cancel keeps the current date and tree. Otherwise the tree is rebuilt for the new date,
		/// and because the new nodes carry no cached lists, the contract's addresses, tags and
		/// routes are loaded again.
		/// </summary>
		private async void b_Dates_Click(object sender, EventArgs e) {
			GetOneDate gd = new GetOneDate("Select the date to use when displaying locations:", mDate);
			if (gd.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
				return;
			mDate = gd.Date;
			LoadLocations(mContract.Key);
			var adt = LoadAddressesAsync(mContract);
			await LoadTagsAsync(mContract);
			DisplayTagsAsync(mContract);
			await LoadRoutesAsync(mContract);
			DisplayRoutesAsync(mContract);
			await adt;
		}


		private void b_Report_Click(object sender, EventArgs e) {


		}


		private void b_CreateRoute_Click(object sender, EventArgs e) {
			DoCreateTagRoute();
		}



		private void b_CreateTag_Click(object sender, EventArgs e) {


		}


		private void b_EditTag_Click(object sender, EventArgs e) {
			DoEditTag();
		}


		private void b_DeprecateTag_Click(object sender, EventArgs e) {


		}


		/// <summary>
		/// The caption follows the first selected tag's state; with nothing selected it keeps its
		/// last text.
		/// </summary>
		private void lv_Tags_SelectedIndexChanged(object sender, EventArgs e) {
			if (lv_Tags.SelectedItems.Count == 0)
				return;
			TagInfo ti = lv_Tags.SelectedItems[0] as TagInfo;
			b_DeprecateTag.Text = ti.Active ? "Deprecate Tag" : "Activate Tag";
		}


		/// <summary>
		/// Packs the selected tags into a List&lt;TagInfo&gt;; lv_Sites_DragDrop reads the data
		/// back under that same type.
		/// </summary>
		private void lv_Tags_ItemDrag(object sender, ItemDragEventArgs e) {
			List<TagInfo> lst = new List<TagInfo>(lv_Tags.SelectedItems.Count);
			foreach (TagInfo tag in lv_Tags.SelectedItems)
				lst.Add(tag);
			lv_Tags.DoDragDrop(lst, DragDropEffects.Move);
		}


		/// <summary>
		/// lv_Sites_DragOver has already selected the node under the cursor, so SelectedLocation is
		/// the drop target, or the contract for empty space. Each tag leaves its old list, takes
		/// the new location, refreshes its text and joins the new list; one UPDATE then covers
		/// every dragged key.
		/// </summary>
		private void lv_Sites_DragDrop(object sender, DragEventArgs e) {
			//// Reassign selected barcodes.
			List<TagInfo> lstTags = (List<TagInfo>)e.Data.GetData(typeof(List<TagInfo>));
			// GetData returns null when the drag carries no List<TagInfo>, as with a drop from
			// another source.
			if (lstTags == null)
				return;
			LocInfo newLoc = SelectedLocation;
			foreach (TagInfo tag in lstTags) {
				tag.Location.Tags.Remove(tag);
				tag.Location = newLoc;
				tag.UpdateItems();
				newLoc.Tags.Add(tag);
			}
			DisplayTagsAsync(newLoc);     //// Update display.
			//// Update underlying database.
			string sql = "UPDATE gm_items SET OwnerKey=@OwnerKey, OwnerType=@OwnerType WHERE PK_Index IN " + PrimaryKey.BuildList(lstTags);
			var nq = new NonQuery(mConnMgr, sql);
			nq.AddInputParameter("@OwnerKey", newLoc.Key);
			nq.AddInputParameter("@OwnerType", (int)newLoc.Owner);
			nq.Run();
			nq.Close();
		}


		private void lv_Sites_DragEnter(object sender, DragEventArgs e) {

		}



		private void lv_Sites_DragLeave(object sender, EventArgs e) {

		}


		private void lv_Sites_GiveFeedback(object sender, GiveFeedbackEventArgs e) {

		}


		private void lv_Sites_QueryContinueDrag(object sender, QueryContinueDragEventArgs e) {

		}



		/// <summary>
		/// Screen coordinates are converted to tree coordinates, and empty space maps to the
		/// contract. Each change of selection raises AfterSelect, which loads and shows that node's
		/// lists.
		/// </summary>
		private void lv_Sites_DragOver(object sender, DragEventArgs e) {
			TreeNode node = lv_Sites.GetNodeAt(lv_Sites.PointToClient(new Point(e.X, e.Y)));
			if (node == null)
				node = mContract;
			lv_Sites.SelectedNode = node;
			e.Effect = DragDropEffects.Move ;
		}


		private void lv_Tags_DoubleClick(object sender, EventArgs e) {
			DoEditTag();
		}


		/// <summary>
		/// Edits the description and barcode of the first selected tag, then reloads its row.
		/// </summary>
		private void DoEditTag() {
			if (lv_Tags.SelectedItems.Count == 0)
				return;
			TagInfo tag = lv_Tags.SelectedItems[0] as TagInfo;
			// The row is read fresh so the dialog shows stored values, not list text; with no row
			// the tag is gone and nothing is edited.
			DataTable dt = LoadTagRow(tag.Key);
			if (dt.Rows.Count == 0)
				return;
			Get2Strings gs = new Get2Strings(Get2Strings.EButtonStyle.eOKCancel, "Edit Tag", tag.Text,
				"Description:", dt.Rows[0]["Descr"] as string, "Barcode:", dt.Rows[0]["Barcode"] as string);
			if (gs.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
				return;
			var nq = new NonQuery(mConnMgr, "UPDATE gm_items SET Descr=@Descr, Barcode=@Barcode WHERE PK_Index=@PK_Index");
			nq.AddInputParameter("@Descr", gs.String1);
			nq.AddInputParameter("@Barcode", gs.String2);
			nq.AddInputParameter("@PK_Index", tag.Key);
			nq.Run();
			nq.Close();
			// Reloaded after the update so the item shows the stored values, including the new
			// PK_Modified time.
			dt = LoadTagRow(tag.Key);
			if (dt.Rows.Count > 0)
				tag.UpdateItems(dt.Rows[0]);
		}


		/// <summary>
		/// Reads one gm_items row with the columns TagInfo.UpdateItems(DataRow) expects; the table
		/// is empty when no row has that key.
		/// </summary>
		private DataTable LoadTagRow(PrimaryKey inKey) {
			Query q = new Query(mConnMgr, @"SELECT PK_Index, PK_Modified, Barcode, Descr, GPS_Lat, GPS_Lon, Radius, Active
				FROM gm_items WHERE PK_Index=@PK_Index", "gm_items");
			q.AddInputParameter("@PK_Index", inKey);
			DataTable dt = q.Run();
			q.Close();
			return dt;
		}


		/// <summary>
		/// Turns the selected route's eActive flag off, or back on for an inactive route.
		/// </summary>
		private void b_DeprecateRoute_Click(object sender, EventArgs e) {
			if (lv_Routes.SelectedItems.Count == 0)
				return;
			RouteInfo ri = lv_Routes.SelectedItems[0] as RouteInfo;
			if (ri == null)
				return;
			var nq = new NonQuery(mConnMgr, "UPDATE gm_routes SET Options=@Options WHERE PK_Index=@PK_Index");
			// XOR flips only the eActive bit and keeps the other option bits. The database is
			// written first, then the same flip is applied in memory, then the list is redrawn,
			// where a route just made inactive drops out unless inactive routes are shown.
			nq.AddInputParameter("@Options", (int)(ri.RouteOptions ^ Options.EPatrolRouteOptions.eActive));
			nq.AddInputParameter("@PK_Index", ri.Key);
			nq.Run();
			nq.Close();
			ri.RouteOptions ^= Options.EPatrolRouteOptions.eActive;
			DisplayRoutesAsync(null);
		}


		private void DoCreateTagRoute() {
			// Needs at least one checked tag; the dialog gets the tag route type plus the selected
			// location's owner type and key.
			if (lv_Tags.CheckedItems.Count == 0)
				return;
			//// Create new route at that level.
			LocInfo loc = SelectedLocation;
			EditPatrolRoute epr = new EditPatrolRoute(mConnMgr, Options.EPatrolRouteType.eTagRoute, loc.Owner, loc.Key);
			if (epr.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
				return;
			// The new item goes straight into lv_Routes and is not added to the location's Routes
			// list.
			var rt = new RouteInfo(epr.RouteKey, epr.RouteName, epr.RouteType, epr.Options, mConnMgr.UserName, DateTime.Now, SelectedLocation);
			lv_Routes.Items.Add(rt);
		}


		private void b_EditRoute_Click(object sender, EventArgs e) {
			DoEditRoute();
		}



		private void lv_Routes_DoubleClick(object sender, EventArgs e) {
			DoEditRoute();
		}


		private void DoEditRoute() {
			if (lv_Routes.SelectedItems.Count == 0)
				return;
			RouteInfo ri = lv_Routes.SelectedItems[0] as RouteInfo;
			if (ri == null)
				return;
			EditPatrolRoute epr = new EditPatrolRoute(mConnMgr, ri.Key);
			epr.ShowDialog(this);
		}


		private void b_ShowInactiveRoutes_Click(object sender, EventArgs e) {
			DisplayRoutesAsync(null);
		}


		private void b_AllRoutes_Click(object sender, EventArgs e) {
			DisplayRoutesAsync(null);
		}



		/// <summary>
		/// Rectangles, lines, polygons and ellipses each map to one route type, and any other shape
		/// returns at once. On a match the route editor opens for the selected location, and every
		/// path returns false.
		/// </summary>
		public bool ShapeComplete(Shape inShape) {
			var rtype = Options.EPatrolRouteType.eRectBorder;
			if (inShape is Shape_Rectangle) {
				rtype = Options.EPatrolRouteType.eRectBorder;
			}
			else if (inShape is Shape_Line) {
				rtype = Options.EPatrolRouteType.eLineRoute;
			}
			else if (inShape is Shape_Polygon) {
				rtype = Options.EPatrolRouteType.ePolyBorder;
			}
			else if (inShape is Shape_Ellipse) {
				rtype = Options.EPatrolRouteType.eCircleBorder;
			}
			else { 
				return false;
			}

			////
			LocInfo loc = SelectedLocation;
			EditPatrolRoute epr = new EditPatrolRoute(mConnMgr, rtype, loc.Owner, loc.Key);
			if (epr.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
				return false;
			var rt = new RouteInfo(epr.RouteKey, epr.RouteName, epr.RouteType, epr.Options, mConnMgr.UserName, DateTime.Now, SelectedLocation);
			lv_Routes.Items.Add(rt);
			return false;
		}


		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStripContainer toolStripContainer1;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton b_Report;
		private System.Windows.Forms.ToolStripButton b_Dates;
		private System.Windows.Forms.TreeView lv_Sites;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.ListView lv_Tags;
		private MapControl mapControl1;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.ColumnHeader columnHeader7;
		private System.Windows.Forms.ToolStripContainer toolStripContainer2;
		private System.Windows.Forms.ToolStrip toolStrip2;
		private System.Windows.Forms.ToolStripButton b_CreateRoute;
		private System.Windows.Forms.ToolStripButton b_CreateTag;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton b_EditTag;
		private System.Windows.Forms.ToolStripButton b_DeprecateTag;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.ImageList il_Tabs;
		private System.Windows.Forms.ToolStripButton b_ShowAllTags;
		private System.Windows.Forms.ColumnHeader columnHeader8;
		private System.Windows.Forms.ImageList il_Locations;
		private System.Windows.Forms.ToolStripButton b_LocOptions;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.ToolStripContainer toolStripContainer3;
		private System.Windows.Forms.ListView lv_Routes;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ToolStrip toolStrip3;
		private System.Windows.Forms.ToolStripButton b_EditRoute;
		private System.Windows.Forms.ToolStripButton b_DeprecateRoute;
		private System.Windows.Forms.ColumnHeader columnHeader10;
		private System.Windows.Forms.ColumnHeader columnHeader9;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton b_AllRoutes;
		private System.Windows.Forms.ToolStripButton b_ShowInactiveTags;
		private System.Windows.Forms.ToolStripButton b_ShowInactiveRoutes;

		/// <summary>
		/// The components container owns both image lists, so disposing it frees them.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout of the tree, the tab pages and the three toolbars. b_AllRoutes,
		/// b_ShowInactiveTags and b_ShowAllTags use CheckOnClick, so each click toggles the Checked
		/// state that the display methods read.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PatrolRoutes));
			this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.lv_Sites = new System.Windows.Forms.TreeView();
			this.il_Locations = new System.Windows.Forms.ImageList(this.components);
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.toolStripContainer3 = new System.Windows.Forms.ToolStripContainer();
			this.lv_Routes = new System.Windows.Forms.ListView();
			this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.toolStrip3 = new System.Windows.Forms.ToolStrip();
			this.b_EditRoute = new System.Windows.Forms.ToolStripButton();
			this.b_DeprecateRoute = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.b_ShowInactiveRoutes = new System.Windows.Forms.ToolStripButton();
			this.b_AllRoutes = new System.Windows.Forms.ToolStripButton();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.toolStripContainer2 = new System.Windows.Forms.ToolStripContainer();
			this.lv_Tags = new System.Windows.Forms.ListView();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
			this.toolStrip2 = new System.Windows.Forms.ToolStrip();
			this.b_CreateRoute = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.b_CreateTag = new System.Windows.Forms.ToolStripButton();
			this.b_EditTag = new System.Windows.Forms.ToolStripButton();
			this.b_DeprecateTag = new System.Windows.Forms.ToolStripButton();
			this.b_ShowInactiveTags = new System.Windows.Forms.ToolStripButton();
			this.b_ShowAllTags = new System.Windows.Forms.ToolStripButton();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.mapControl1 = new MapControl();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.il_Tabs = new System.Windows.Forms.ImageList(this.components);
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.b_Report = new System.Windows.Forms.ToolStripButton();
			this.b_Dates = new System.Windows.Forms.ToolStripButton();
			this.b_LocOptions = new System.Windows.Forms.ToolStripButton();
			this.toolStripContainer1.ContentPanel.SuspendLayout();
			this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
			this.toolStripContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage4.SuspendLayout();
			this.toolStripContainer3.ContentPanel.SuspendLayout();
			this.toolStripContainer3.TopToolStripPanel.SuspendLayout();
			this.toolStripContainer3.SuspendLayout();
			this.toolStrip3.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.toolStripContainer2.ContentPanel.SuspendLayout();
			this.toolStripContainer2.TopToolStripPanel.SuspendLayout();
			this.toolStripContainer2.SuspendLayout();
			this.toolStrip2.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripContainer1
			// 
			resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
			resources.ApplyResources(this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
			resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
			this.toolStripContainer1.ContentPanel.Controls.Add(this.splitContainer1);
			resources.ApplyResources(this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
			this.toolStripContainer1.Name = "toolStripContainer1";
			resources.ApplyResources(this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
			resources.ApplyResources(this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
			this.splitContainer1.Panel1.Controls.Add(this.lv_Sites);
			resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
			this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
			// 
			// lv_Sites
			// 
			resources.ApplyResources(this.lv_Sites, "lv_Sites");
			this.lv_Sites.AllowDrop = true;
			this.lv_Sites.FullRowSelect = true;
			this.lv_Sites.HideSelection = false;
			this.lv_Sites.ImageList = this.il_Locations;
			this.lv_Sites.Name = "lv_Sites";
			this.lv_Sites.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.lv_Sites_AfterSelect);
			this.lv_Sites.DragDrop += new System.Windows.Forms.DragEventHandler(this.lv_Sites_DragDrop);
			this.lv_Sites.DragEnter += new System.Windows.Forms.DragEventHandler(this.lv_Sites_DragEnter);
			this.lv_Sites.DragOver += new System.Windows.Forms.DragEventHandler(this.lv_Sites_DragOver);
			this.lv_Sites.DragLeave += new System.EventHandler(this.lv_Sites_DragLeave);
			this.lv_Sites.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.lv_Sites_GiveFeedback);
			this.lv_Sites.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.lv_Sites_QueryContinueDrag);
			// 
			// il_Locations
			// 
			this.il_Locations.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.il_Locations.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_Locations.ImageStream")));
			this.il_Locations.TransparentColor = System.Drawing.Color.Transparent;
			this.il_Locations.Images.SetKeyName(0, "contract.png");
			this.il_Locations.Images.SetKeyName(1, "site.png");
			this.il_Locations.Images.SetKeyName(2, "users.png");
			this.il_Locations.Images.SetKeyName(3, "clients.png");
			this.il_Locations.Images.SetKeyName(4, "user.png");
			// 
			// tabControl1
			// 
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add(this.tabPage4);
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.ImageList = this.il_Tabs;
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tabPage4
			// 
			resources.ApplyResources(this.tabPage4, "tabPage4");
			this.tabPage4.Controls.Add(this.toolStripContainer3);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.UseVisualStyleBackColor = true;
			// 
			// toolStripContainer3
			// 
			resources.ApplyResources(this.toolStripContainer3, "toolStripContainer3");
			resources.ApplyResources(this.toolStripContainer3.BottomToolStripPanel, "toolStripContainer3.BottomToolStripPanel");
			resources.ApplyResources(this.toolStripContainer3.ContentPanel, "toolStripContainer3.ContentPanel");
			this.toolStripContainer3.ContentPanel.Controls.Add(this.lv_Routes);
			resources.ApplyResources(this.toolStripContainer3.LeftToolStripPanel, "toolStripContainer3.LeftToolStripPanel");
			this.toolStripContainer3.Name = "toolStripContainer3";
			resources.ApplyResources(this.toolStripContainer3.RightToolStripPanel, "toolStripContainer3.RightToolStripPanel");
			resources.ApplyResources(this.toolStripContainer3.TopToolStripPanel, "toolStripContainer3.TopToolStripPanel");
			this.toolStripContainer3.TopToolStripPanel.Controls.Add(this.toolStrip3);
			// 
			// lv_Routes
			// 
			resources.ApplyResources(this.lv_Routes, "lv_Routes");
			this.lv_Routes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeader10,
				this.columnHeader1,
				this.columnHeader9,
				this.columnHeader2,
				this.columnHeader3});
			this.lv_Routes.FullRowSelect = true;
			this.lv_Routes.Name = "lv_Routes";
			this.lv_Routes.UseCompatibleStateImageBehavior = false;
			this.lv_Routes.View = System.Windows.Forms.View.Details;
			this.lv_Routes.DoubleClick += new System.EventHandler(this.lv_Routes_DoubleClick);
			// 
			// columnHeader10
			// 
			resources.ApplyResources(this.columnHeader10, "columnHeader10");
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// columnHeader9
			// 
			resources.ApplyResources(this.columnHeader9, "columnHeader9");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// columnHeader3
			// 
			resources.ApplyResources(this.columnHeader3, "columnHeader3");
			// 
			// toolStrip3
			// 
			resources.ApplyResources(this.toolStrip3, "toolStrip3");
			this.toolStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.b_EditRoute,
				this.b_DeprecateRoute,
				this.toolStripSeparator2,
				this.b_ShowInactiveRoutes,
				this.b_AllRoutes});
			this.toolStrip3.Name = "toolStrip3";
			// 
			// b_EditRoute
			// 
			resources.ApplyResources(this.b_EditRoute, "b_EditRoute");
			this.b_EditRoute.Name = "b_EditRoute";
			this.b_EditRoute.Click += new System.EventHandler(this.b_EditRoute_Click);
			// 
			// b_DeprecateRoute
			// 
			resources.ApplyResources(this.b_DeprecateRoute, "b_DeprecateRoute");
			this.b_DeprecateRoute.Name = "b_DeprecateRoute";
			this.b_DeprecateRoute.Click += new System.EventHandler(this.b_DeprecateRoute_Click);
			// 
			// toolStripSeparator2
			// 
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			// 
			// b_ShowInactiveRoutes
			// 
			resources.ApplyResources(this.b_ShowInactiveRoutes, "b_ShowInactiveRoutes");
			this.b_ShowInactiveRoutes.Name = "b_ShowInactiveRoutes";
			this.b_ShowInactiveRoutes.Click += new System.EventHandler(this.b_ShowInactiveRoutes_Click);
			// 
			// b_AllRoutes
			// 
			resources.ApplyResources(this.b_AllRoutes, "b_AllRoutes");
			this.b_AllRoutes.CheckOnClick = true;
			this.b_AllRoutes.Name = "b_AllRoutes";
			this.b_AllRoutes.Click += new System.EventHandler(this.b_AllRoutes_Click);
			// 
			// tabPage1
			// 
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Controls.Add(this.toolStripContainer2);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// toolStripContainer2
			// 
			resources.ApplyResources(this.toolStripContainer2, "toolStripContainer2");
			resources.ApplyResources(this.toolStripContainer2.BottomToolStripPanel, "toolStripContainer2.BottomToolStripPanel");
			resources.ApplyResources(this.toolStripContainer2.ContentPanel, "toolStripContainer2.ContentPanel");
			this.toolStripContainer2.ContentPanel.Controls.Add(this.lv_Tags);
			resources.ApplyResources(this.toolStripContainer2.LeftToolStripPanel, "toolStripContainer2.LeftToolStripPanel");
			this.toolStripContainer2.Name = "toolStripContainer2";
			resources.ApplyResources(this.toolStripContainer2.RightToolStripPanel, "toolStripContainer2.RightToolStripPanel");
			resources.ApplyResources(this.toolStripContainer2.TopToolStripPanel, "toolStripContainer2.TopToolStripPanel");
			this.toolStripContainer2.TopToolStripPanel.Controls.Add(this.toolStrip2);
			// 
			// lv_Tags
			// 
			resources.ApplyResources(this.lv_Tags, "lv_Tags");
			this.lv_Tags.CheckBoxes = true;
			this.lv_Tags.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeader4,
				this.columnHeader5,
				this.columnHeader6,
				this.columnHeader7,
				this.columnHeader8});
			this.lv_Tags.FullRowSelect = true;
			this.lv_Tags.Name = "lv_Tags";
			this.lv_Tags.UseCompatibleStateImageBehavior = false;
			this.lv_Tags.View = System.Windows.Forms.View.Details;
			this.lv_Tags.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lv_Tags_ItemDrag);
			this.lv_Tags.SelectedIndexChanged += new System.EventHandler(this.lv_Tags_SelectedIndexChanged);
			this.lv_Tags.DoubleClick += new System.EventHandler(this.lv_Tags_DoubleClick);
			// 
			// columnHeader4
			// 
			resources.ApplyResources(this.columnHeader4, "columnHeader4");
			// 
			// columnHeader5
			// 
			resources.ApplyResources(this.columnHeader5, "columnHeader5");
			// 
			// columnHeader6
			// 
			resources.ApplyResources(this.columnHeader6, "columnHeader6");
			// 
			// columnHeader7
			// 
			resources.ApplyResources(this.columnHeader7, "columnHeader7");
			// 
			// columnHeader8
			// 
			resources.ApplyResources(this.columnHeader8, "columnHeader8");
			// 
			// toolStrip2
			// 
			resources.ApplyResources(this.toolStrip2, "toolStrip2");
			this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.b_CreateRoute,
				this.toolStripSeparator1,
				this.b_CreateTag,
				this.b_EditTag,
				this.b_DeprecateTag,
				this.b_ShowInactiveTags,
				this.b_ShowAllTags});
			this.toolStrip2.Name = "toolStrip2";
			// 
			// b_CreateRoute
			// 
			resources.ApplyResources(this.b_CreateRoute, "b_CreateRoute");
			this.b_CreateRoute.Name = "b_CreateRoute";
			this.b_CreateRoute.Click += new System.EventHandler(this.b_CreateRoute_Click);
			// 
			// toolStripSeparator1
			// 
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			// 
			// b_CreateTag
			// 
			resources.ApplyResources(this.b_CreateTag, "b_CreateTag");
			this.b_CreateTag.Name = "b_CreateTag";
			this.b_CreateTag.Click += new System.EventHandler(this.b_CreateTag_Click);
			// 
			// b_EditTag
			// 
			resources.ApplyResources(this.b_EditTag, "b_EditTag");
			this.b_EditTag.Name = "b_EditTag";
			this.b_EditTag.Click += new System.EventHandler(this.b_EditTag_Click);
			// 
			// b_DeprecateTag
			// 
			resources.ApplyResources(this.b_DeprecateTag, "b_DeprecateTag");
			this.b_DeprecateTag.Name = "b_DeprecateTag";
			this.b_DeprecateTag.Click += new System.EventHandler(this.b_DeprecateTag_Click);
			// 
			// b_ShowInactiveTags
			// 
			resources.ApplyResources(this.b_ShowInactiveTags, "b_ShowInactiveTags");
			this.b_ShowInactiveTags.CheckOnClick = true;
			this.b_ShowInactiveTags.Name = "b_ShowInactiveTags";
			this.b_ShowInactiveTags.Click += new System.EventHandler(this.b_ShowInactiveTags_Click);
			// 
			// b_ShowAllTags
			// 
			resources.ApplyResources(this.b_ShowAllTags, "b_ShowAllTags");
			this.b_ShowAllTags.CheckOnClick = true;
			this.b_ShowAllTags.Name = "b_ShowAllTags";
			this.b_ShowAllTags.Click += new System.EventHandler(this.b_ShowAllTags_Click);
			// 
			// tabPage2
			// 
			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Controls.Add(this.mapControl1);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// mapControl1
			// 
			resources.ApplyResources(this.mapControl1, "mapControl1");
			this.mapControl1.Name = "mapControl1";
			this.mapControl1.ReadyToLoad = false;
			// 
			// tabPage3
			// 
			resources.ApplyResources(this.tabPage3, "tabPage3");
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// il_Tabs
			// 
			this.il_Tabs.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.il_Tabs.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_Tabs.ImageStream")));
			this.il_Tabs.TransparentColor = System.Drawing.Color.Transparent;
			this.il_Tabs.Images.SetKeyName(0, "scan.png");
			this.il_Tabs.Images.SetKeyName(1, "car.png");
			this.il_Tabs.Images.SetKeyName(2, "refresh.png");
			this.il_Tabs.Images.SetKeyName(3, "ExamTracker.png");
			// 
			// toolStrip1
			// 
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.b_Report,
				this.b_Dates,
				this.b_LocOptions});
			this.toolStrip1.Name = "toolStrip1";
			// 
			// b_Report
			// 
			resources.ApplyResources(this.b_Report, "b_Report");
			this.b_Report.Name = "b_Report";
			this.b_Report.Click += new System.EventHandler(this.b_Report_Click);
			// 
			// b_Dates
			// 
			resources.ApplyResources(this.b_Dates, "b_Dates");
			this.b_Dates.Name = "b_Dates";
			this.b_Dates.Click += new System.EventHandler(this.b_Dates_Click);
			// 
			// b_LocOptions
			// 
			resources.ApplyResources(this.b_LocOptions, "b_LocOptions");
			this.b_LocOptions.Name = "b_LocOptions";
			// 
			// PatrolRoutes
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.toolStripContainer1);
			this.Name = "PatrolRoutes";
			this.toolStripContainer1.ContentPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.PerformLayout();
			this.toolStripContainer1.ResumeLayout(false);
			this.toolStripContainer1.PerformLayout();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabPage4.ResumeLayout(false);
			this.toolStripContainer3.ContentPanel.ResumeLayout(false);
			this.toolStripContainer3.TopToolStripPanel.ResumeLayout(false);
			this.toolStripContainer3.TopToolStripPanel.PerformLayout();
			this.toolStripContainer3.ResumeLayout(false);
			this.toolStripContainer3.PerformLayout();
			this.toolStrip3.ResumeLayout(false);
			this.toolStrip3.PerformLayout();
			this.tabPage1.ResumeLayout(false);
			this.toolStripContainer2.ContentPanel.ResumeLayout(false);
			this.toolStripContainer2.TopToolStripPanel.ResumeLayout(false);
			this.toolStripContainer2.TopToolStripPanel.PerformLayout();
			this.toolStripContainer2.ResumeLayout(false);
			this.toolStripContainer2.PerformLayout();
			this.toolStrip2.ResumeLayout(false);
			this.toolStrip2.PerformLayout();
			this.tabPage2.ResumeLayout(false);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion


		/// <summary>
		/// List row for one gm_items tag, tied to the location that owns it; UpdateItems(DataRow)
		/// copies a row into the properties and then renders the columns.
		/// </summary>
		protected class TagInfo : PKListItem {
			public bool Active { get; set; }
			protected string Descr { get; set; }
			protected string Barcode { get; set; }
			protected DateTime ModDate { get; set; }
			public LocInfo Location { get; set; }

			protected double? Lat { get; set; }
			protected double? Lon { get; set; }
			protected double? Radius { get; set; }


			public TagInfo(DataRow inRow, LocInfo inLocation) : base(inRow) {
				Location = inLocation;
				UpdateItems(inRow);
			}

			/// <summary>
			/// Columns are description, barcode, modified time, position and location name. Lon and
			/// Radius are read with .Value whenever Lat is set, so all three must be set together.
			/// Inactive tags are grayed.
			/// </summary>
			public override void UpdateItems() {
				string[] items = {
					Descr,
					Barcode,
					ModDate.ToString(),
					(Lat == null) ? "" : string.Format("{0}, {1}, {2}", Lat.Value, Lon.Value, Radius.Value),
					Location.Text
				};
				SetItems(items);
				if (!Active)
					this.ForeColor = Color.Gray;
			}

			public void UpdateItems(DataRow inRow) {
				Active = Query.ExtractBool(inRow, "Active", false);
				Descr = inRow["Descr"] as string;
				Barcode = inRow["Barcode"] as string;
				ModDate = (DateTime)inRow["PK_Modified"];
				// A null latitude clears all three values, which keeps Lat, Lon and Radius either
				// all set or all null.
				if (inRow.IsNull("GPS_Lat")) {
					Radius = Lon = Lat = null;
				}
				else {
					Lat = (double)inRow["GPS_Lat"];
					Lon = (double)inRow["GPS_Lon"];
					Radius = (double)inRow["Radius"];
				}
				UpdateItems();
			}
		}



		/// <summary>
		/// Each of the three lists stays null until its loader runs; an empty list means loaded
		/// with nothing found.
		/// </summary>
		protected class LocInfo : PKTreeNode {	//// Contract, Site, Post, Shift, or Assignment.
			public PrimaryKey.EOwner Owner { get; set; }
			public List<TagInfo> Tags { get; set; }
			public List<POI> Addresses { get; set; }
			public List<RouteInfo> Routes { get; set; }

			public LocInfo(PrimaryKey inKey, PrimaryKey.EOwner inOwner, string inText)
				: base(inKey, inText) {
					Owner = inOwner;
			}
		}



		/// <summary>
		/// List row for one gm_routes route. Active is derived from the eActive bit of
		/// RouteOptions, so flipping that bit is what activates or retires a route.
		/// </summary>
		protected class RouteInfo : PKListItem {

			public List<TagInfo> Tags { get; set; }
			public bool Active {
				get { return (RouteOptions & Options.EPatrolRouteOptions.eActive) != 0; }
			}

			protected string RouteName { get; set; }
			public Options.EPatrolRouteOptions RouteOptions { get; set; }
			protected Options.EPatrolRouteType RouteType { get; set; }
			protected string User { get; set; }
			protected DateTime Created { get; set; }
			protected LocInfo Location { get; set; }


			/// <summary>
			/// Builds a route from the values the editor dialog returns, for routes created on this
			/// form.
			/// </summary>
			public RouteInfo(PrimaryKey inKey, string inRouteName, Options.EPatrolRouteType inRouteType, 
				Options.EPatrolRouteOptions inOptions,
				string inUser, DateTime inCreated, LocInfo inLocation) 
				: base(inKey, inRouteName) {
				RouteName = inRouteName;
				RouteOptions = inOptions;
				RouteType = inRouteType;
				User = inUser;
				Created = inCreated;
				Location = inLocation;
				UpdateItems();
			}


			public RouteInfo(DataRow inRow, LocInfo inLocation) : base(inRow) {
				Location = inLocation;
				UpdateItems(inRow);
			}

			/// <summary>
			/// The type label comes from RouteType; any value outside the switch shows "?".
			/// </summary>
			public override void UpdateItems() {
				string type = "?";
				switch (RouteType) {
				case Options.EPatrolRouteType.eTagRoute:
					type = "Tag Route";
					break;
				case Options.EPatrolRouteType.eLineRoute:
					type = "GPS Route";
					break;
				case Options.EPatrolRouteType.eCircleBorder:
					type = "Border (c)";
					break;
				case Options.EPatrolRouteType.eRectBorder:
					type = "Border (r)";
					break;
				case Options.EPatrolRouteType.ePolyBorder:
					type = "Border (p)";
					break;
				}
				string[] items = {
					type,
					RouteName,
					Location.Text,
					Created.ToString(),
					User
				};
				SetItems(items);
			}

			public void UpdateItems(DataRow inRow) {
				Key = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
				RouteName = inRow["Name"] as string;
				// Options is read as an int and cast to the flag enum, the same form
				// b_DeprecateRoute_Click writes back.
				RouteOptions = (Options.EPatrolRouteOptions)(int)inRow["Options"];
				User = inRow["FullName"] as string;
				Created = (DateTime)inRow["PK_Modified"];
				UpdateItems();
			}


		}


	}
}
