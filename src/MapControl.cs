/*
 * A WinForms user control that hosts a WebBrowser showing a map page read from an embedded HTML
 * resource, and passes calls both ways between .NET and the page's script. Setup fills the page's
 * size and editor placeholders, loads it, and sets this control as ObjectForScripting so the
 * page's script can reach its public methods such as MQAReady and MQADrawingEnd. Every call into
 * the page goes through InvokeScript, which does nothing until mMapIsReady is set. Points of
 * interest are kept in a list and redrawn as a whole by LoadMap. Finished drawings are turned into
 * Shape objects and passed to an IShapeDrawingResults sink.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace HQ
{
	public partial class MapControl: UserControl
	{
		public 					MapControl				() :
			base                    ()
		{
			InitializeComponent     ();
		}

		#region External APIs
		/// <summary>
		/// The shape-editor flag is written into the page here, so calling StartShapeEditingMode
		/// before Setup makes the page start with the editor enabled.
		/// </summary>
		public void 			Setup					(ConnMgr inConnMgr)
		{
            mConnMgr = inConnMgr;
			SetupMapControl							();
		}
		#endregion

		#region Map Event Handlers
		private void 			wb_Map_DocumentCompleted(object           sender, 
																WebBrowserDocumentCompletedEventArgs e)
		{
		}
		#endregion // Map Event Handlers

		#region Shape Editing APIs
		public delegate void 	MapIsReadyHandler		(MapControl       mapControl);
		public event 			MapIsReadyHandler       MapIsReady;

		/// <summary>
		/// mMapIsReady must be set before LoadMap, because InvokeScript returns null while it is
		/// false and no POIs would reach the page.
		/// </summary>
		public void 			MQAReady				()
		{
			mMapIsReady = true;
			LoadMap                                     ();

			if (MapIsReady != null)
				MapIsReady                              (this);
		}

		/// <summary>
		/// Used as bit flags through |= and &amp;=, so new values need distinct bits.
		/// </summary>
		public enum ETools
		{
			eShapeEditor = 1
		}
		public interface 		IShapeDrawingResults
		{
			bool                    ShapeComplete       (Shape inShape);
		}

		/// <summary>
		/// Before the map is ready only the flag is recorded, and the script call is skipped.
		/// </summary>
		public void 			StartShapeEditingMode	(IShapeDrawingResults inShapeResults)
		{
			mShapeResults = inShapeResults;
			mTools |= ETools.eShapeEditor;

			if (mMapIsReady == true &&
				mShapeResults != null)
				InvokeScript				("enterShapeEditingMode");
		}
		/// <summary>
		/// mShapeResults is left set, so drawings finished later still reach the sink through
		/// MQADrawingEnd.
		/// </summary>
		public void 			StopShapeEditingMode	()
		{
			mTools &= ~ETools.eShapeEditor;

			if (mShapeResults != null)
				InvokeScript				("exitShapeEditingMode");
		}

		/// <summary>
		/// Latitude goes in X and longitude in Y. The result stays (0,0) when the script returns
		/// null, which includes every call made before the map is ready.
		/// </summary>
		protected System.Drawing.PointF 
								pixToLL					(dynamic pix)
		{
			System.Drawing.PointF ll = new System.Drawing.PointF();
			dynamic llObj = InvokeScript("pixToLL", pix);
			if (llObj == null) return ll;
			
			ll.X = (float)llObj.lat;
			ll.Y = (float)llObj.lng;
			return ll;
		}
		
		public void 			MQAZoomStart			()
		{
		}
		public void 			MQAZoomEnd				()
		{
		}

		public void 			MQADrawingStart			(dynamic evt)
		{
		}
		/// <summary>
		/// The event's kind flags are tested in order, and the first true one picks the subclass.
		/// The method returns false when there is no sink or the kind is unknown; otherwise it
		/// returns what ShapeComplete returns.
		/// </summary>
		public bool 			MQADrawingEnd			(dynamic evt, string id)
		{
			if (mShapeResults == null) return false;

			Shape shape = null;

			if (evt.isRectangle)
				shape = new Shape_Rectangle();
			else if (evt.isEllipse)
				shape = new Shape_Ellipse();
			else if (evt.isPolygon)
				shape = new Shape_Polygon();
			else if (evt.isCircle)
				shape = new Shape_Circle();
			else if (evt.isLine)
				shape = new Shape_Line();
			else
				return false;	// Must be some shape we don't currently support
				
			shape.ID = id;

			// Only PolyShape subclasses collect per-point lists. Other shapes keep just the
			// bounding corners.
			PolyShape poly = shape as PolyShape;

			dynamic pts = evt.points;
			for (int i = 0, count = pts.length; i < count; i++)
			{
				// The script array arrives as a COM object, so each element is read as a property
				// named by its index ("0", "1", …).
				dynamic pt = pts.GetType().InvokeMember(i.ToString(), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty, null, pts, new object[] {});

				dynamic ll = pixToLL(pt);
				// The first point fills Lat1/Lon1 and the second fills Lat2/Lon2. Any later points
				// only reach the poly lists.
				if (i == 0)
				{
					LLBoundingBox bb = shape.LLBoundingRect;
					bb.Lat1 = (double)ll.X;
					bb.Lon1 = (double)ll.Y;
				}
				else if (i == 1)
				{
					LLBoundingBox bb = shape.LLBoundingRect;
					bb.Lat2 = (double)ll.X;
					bb.Lon2 = (double)ll.Y;
				}

				if (poly != null)
				{
					poly.Points.Add    (new System.Drawing.Point(pt.x, pt.y));
					poly.LLPoints.Add  (ll);
				}
			}

			return mShapeResults.ShapeComplete (shape);
		}
		public void 			MQADrawingModified      (dynamic evt)
		{
		}
		public void 			MQADrawingMoved         (dynamic evt)
		{
		}
		public void 			MQADrawingDeleted       (dynamic evt)
		{
		}

		/// <summary>
		/// Every shape is sent as addRect using its bounding corners, whatever its subclass.
		/// </summary>
		public void 			Add						(Shape inShape, string inCollection = null)
		{
			if (inShape == null) return;

			LLBoundingBox bb = inShape.LLBoundingRect;

			InvokeScript("addRect", new object[]{inCollection, inShape.ID, inShape.StrokeColor, inShape.FillColor, bb.Lat1, bb.Lon1, bb.Lat2, bb.Lon2});
		}

		/// <summary>
		/// Unlike Add, a null shape is not checked here.
		/// </summary>
		public void 			Remove					(Shape inShape, string inCollection = null)
		{
			InvokeScript("removeShape", new object[]{inShape.ID, inCollection});
		}

		public void 			ShowCollection			(string inCollection, bool inVisible)
		{
			InvokeScript("showCollection", new object[]{inCollection, inVisible});
		}
		#endregion // Shape Editing APIs

		#region Bottom Of File
		/// <summary>
		/// With the designer size of 688x603, the placeholders become 668 and 583, because 20 px is
		/// taken off each.
		/// </summary>
		private void 			SetupMapControl         ()
		{
			Stream mapFileStream  = Assembly.GetExecutingAssembly().GetManifestResourceStream("HQ.Guardsman.Map.html");
			string strMapBody = new StreamReader(mapFileStream).ReadToEnd();
			mapFileStream.Close();

            wb_Map.Width	= Width;
            wb_Map.Height	= Height;

			wb_Map.DocumentCompleted				+=	wb_Map_DocumentCompleted;
			strMapBody		= strMapBody.Replace("GM_WIDTH",  (wb_Map.Width - 20).ToString());
			strMapBody		= strMapBody.Replace("GM_HEIGHT", (wb_Map.Height - 20).ToString());
			strMapBody		= strMapBody.Replace("USE_SHAPE_EDITOR",  ((mTools & ETools.eShapeEditor) != 0) ? "true" : "false");

			wb_Map.DocumentText = strMapBody;
            wb_Map.ObjectForScripting = this;

        }
		public void 		 	BestFit					()
		{
			InvokeScript	("resizeMapBestFit");
		}

        [System.ComponentModel.DesignerSerializationVisibility    (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public bool 		ReadyToLoad
		{
			get{return mMapIsReady;}

			set{mMapIsReady = value;}
		}

		/// <summary>
		/// The list is created on first use. With inLoadNow the POI is drawn at once; otherwise it
		/// appears at the next LoadMap.
		/// </summary>
		public void 			Add						(POI  inPOI, bool inLoadNow)
		{
			if (mPOIs == null) 
				mPOIs = new List<POI>();

			mPOIs.Add										(inPOI);

			if (inLoadNow == true)
				AddOnePOI                                   (inPOI);
		}

		/// <summary>
		/// The collection is hidden, cleared and redrawn, then shown again. With no list it returns
		/// after clearing, so the collection stays hidden.
		/// </summary>
		private void 			AddPOIs					()
		{
			InvokeScript									("showCollection", 
																new object[]{kAllAddrsCollections, false});

			InvokeScript									("clearCollection", 
																new object[]{kAllAddrsCollections});

			if (mPOIs == null) return;

			foreach (POI poi in mPOIs)
			{
				AddOnePOI                                   (poi);
			}
			
			InvokeScript									("showCollection", 
																new object[]{kAllAddrsCollections, true});
		}

		/// <summary>
		/// Any style not matched by the switch keeps kEmpAddressIcon.
		/// </summary>
		private void 			AddOnePOI				(POI inPOI)
		{
			int iconType = kEmpAddressIcon;			// Default icon
			switch(inPOI.Style)
			{
				case POI.EStyle.eContactAddr:				iconType = kPersonIcon;             break;
				case POI.EStyle.eEmployeeAddr:				iconType = kEmpAddressIcon;         break;
				case POI.EStyle.eSiteAddr:					iconType = kAddressIcon;            break;
			}

			InvokeScript("addWaypoint", 
				new object[]{kAllAddrsCollections, inPOI.Lat, inPOI.Lon, inPOI.Name, null, iconType});
		}

        /// <summary>
        /// An empty or missing list returns early, so the map is not reloaded even when inLoadNow
        /// is true.
        /// </summary>
        public void 		 	ClearPOIs				(bool inLoadNow)
		{
			if (mPOIs == null || mPOIs.Count == 0) return;
			mPOIs.Clear						();

			if (inLoadNow == true)
				LoadMap						();
		}

		public void 			DeleteLastPOI			(bool inLoadNow)
		{
			if (mPOIs == null || mPOIs.Count == 0) return;

			mPOIs.RemoveAt					(mPOIs.Count-1);
			if (inLoadNow == true)
				LoadMap						();
		}

		/// <summary>
		/// Performs a full redraw of the POIs, followed by a fit of the view.
		/// </summary>
		public void 		 	LoadMap					()
		{
			AddPOIs							();
			InvokeScript		("resizeMapBestFit");
		}

		/// <summary>
		/// Parent must be set. A 688x603 parent gives a map size of 653x568.
		/// </summary>
		public void 			ParentSizeChanged		()
		{
			Width = Parent.Width;
			Height = Parent.Height;
			object[] parms = new object[]{Width-35, Height-35};
			InvokeScript	("resizeMap", parms);
		}

		protected object    	InvokeScript			(string inScript)
		{
			// It's a bit of a waste to call the script with no parameters because
			// InvokeScript with just the script name is the same thing.  But this
			// catches instances where someone called InvokeScript with inParms = null.
			return InvokeScript								(inScript, null);
		}
		/// <summary>
		/// The result is null when the map is not ready, when there is no document, or on any
		/// exception. Off the UI thread, the method re-enters itself through Control.Invoke, so the
		/// second pass runs on the UI thread.
		/// </summary>
		protected object    	InvokeScript			(string inScript, params object[] inParms)
		{
			if (mMapIsReady == false) return null;

			try
			{
				// Script invocation is cross-threaded, so we have to play some games with invocation
				if (wb_Map.InvokeRequired == true)
				{
					object[] parms   = {inScript, inParms};
					InvokeScriptDelegate invokeScript = InvokeScript;
					return (object)wb_Map.Invoke(invokeScript, parms);
				}

				HtmlDocument doc = wb_Map.Document;
				if (doc == null)
					return null;

				return doc.InvokeScript(inScript, inParms);
			}
			catch
			{
				return null;
			}
		}
		/// <summary>
		/// Its signature matches the params overload so that Invoke binds to that one.
		/// </summary>
		private delegate object InvokeScriptDelegate( string inScript, params object[] inParms);
		#endregion // Bottom Of File

		#region Data Members
		private ConnMgr						mConnMgr;
		private List<POI>					mPOIs;
		/// <summary>
		/// Set by MQAReady or the ReadyToLoad setter. It gates every script call.
		/// </summary>
		private bool						mMapIsReady;
		private ETools						mTools;
		private IShapeDrawingResults		mShapeResults;

		/// <summary>
		/// Name of the script collection that holds all POI waypoints. The int constants are icon
		/// indices passed to addWaypoint.
		/// </summary>
		private const string				kAllAddrsCollections	= "allAddrs";
		private const int					kWaypointIcon			= 0;
		private const int					kBarcodeIcon			= 1;
		private const int					kAddressIcon			= 2;
		private const int					kEmpAddressIcon			= 3;
		private const int					kCurLocIcon				= 4;
		private const int					kPersonIcon				= 5;
		private const int					kDotIcon				= 6;
		#endregion // Data Members
	}
}
