
/*
 * Lets the user draw a location shape on an embedded map, give it a name and comments, and save it
 * through HQ.Location.Save. The constructor stores the connection and key, then runs PrepareForNew
 * or LoadData depending on whether a key was given, and only then builds the map control. Once the
 * map reports it is ready, it shows any current location and starts shape editing with this form
 * as the receiver of finished shapes. ShapeComplete keeps at most one drawn shape in mNewLoc, and
 * b_Save_Click writes that shape out and closes the dialog with OK.
 */
namespace HQ.ExaminerLocation
{
    public class DefineLocation : System.Windows.Forms.Form, MapControl.IShapeDrawingResults
    {
        private System.ComponentModel.IContainer components;

        private ConnMgr mConnMgr;
        private PrimaryKey mLocationKey;
        private MapControl mMapControl;
        /// <summary>
        /// Existing location shape. MapIsReady adds it to the "curLoc" collection and fits the view
        /// to it, but only when it is not null.
        /// </summary>
        private Shape mCurLoc;
        /// <summary>
        /// The one shape the user has drawn so far. Saving does nothing while this is null.
        /// </summary>
        private Shape mNewLoc;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Panel p_MapControlPlaceholder;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox t_Name;
        private System.Windows.Forms.Button b_SelectBase;
        private System.Windows.Forms.Label l_BaseLocation;
        private System.Windows.Forms.TextBox t_Comments;
        private System.Windows.Forms.Label label3;

        public DefineLocation(ConnMgr inConnMgr, PrimaryKey inLocationKey)
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mLocationKey = inLocationKey;

            // A null key means a new location is being defined rather than an existing one loaded.
            if (mLocationKey == null) PrepareForNew();
            else LoadData();

            // Runs after the load step so that mCurLoc is already set when MapIsReady reads it.
            CreateMapControl();
        }

        private void CreateMapControl()
        {
            mMapControl = new MapControl()
            {
                Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right,
                Size = p_MapControlPlaceholder.Size,
                Location = new System.Drawing.Point(0, 0)
            };
            p_MapControlPlaceholder.Controls.Add(mMapControl);
            // The handler is attached before Setup so the ready event cannot be missed if Setup
            // raises it during the call.
            mMapControl.MapIsReady += MapIsReady;
            mMapControl.Setup(mConnMgr);
            mMapControl.ParentSizeChanged();
        }

        private void MapIsReady(MapControl mapControl)
        {
            if (mCurLoc != null)
            {
                mMapControl.Add(mCurLoc, "curLoc");
                mMapControl.ShowCollection("curLoc", true);
                mMapControl.BestFit();
            }

            // Editing starts whether or not a current location exists; each finished shape is
            // passed back through ShapeComplete.
            mMapControl.StartShapeEditingMode(this);
        }

        private void PrepareForNew()
        {
        }

        private void LoadData()
        {
           
        }

        private void b_SelectBase_Click(object sender, System.EventArgs e)
        {
        }

		public bool ShapeComplete(Shape inShape)
		{
            // Line shapes are refused by returning false, so only non-line shapes can become the
            // new location.
            if (inShape is Shape_Line)
                return false;

			// Any earlier drawn shape is taken off the map first, so at most one new shape is
			// shown and kept.
			if (mNewLoc != null)
			{
				mMapControl.Remove(mNewLoc, null);
				mNewLoc = null;
			}

			mNewLoc = inShape;

			return true;
		}

        private void DefineLocation_Load(object sender, System.EventArgs e)
        {

        }

        private void b_Save_Click(object sender, System.EventArgs e)
        {
            // With no drawn shape, the click is ignored and the form stays open.
            if (mNewLoc == null)
                return;

            mNewLoc.Name = t_Name.Text;
            mNewLoc.Comments = t_Comments.Text;

            // Name and comments are copied from the text boxes onto the shape just before saving,
            // so edits made after drawing are included.
            HQ.Location.Save(mConnMgr, mNewLoc);

            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefineLocation));
            this.b_Cancel = new System.Windows.Forms.Button();
            this.b_Save = new System.Windows.Forms.Button();
            this.p_MapControlPlaceholder = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.t_Name = new System.Windows.Forms.TextBox();
            this.b_SelectBase = new System.Windows.Forms.Button();
            this.l_BaseLocation = new System.Windows.Forms.Label();
            this.t_Comments = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.UseVisualStyleBackColor = true;
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // p_MapControlPlaceholder
            // 
            resources.ApplyResources(this.p_MapControlPlaceholder, "p_MapControlPlaceholder");
            this.p_MapControlPlaceholder.Name = "p_MapControlPlaceholder";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // t_Name
            // 
            resources.ApplyResources(this.t_Name, "t_Name");
            this.t_Name.Name = "t_Name";
            // 
            // b_SelectBase
            // 
            resources.ApplyResources(this.b_SelectBase, "b_SelectBase");
            this.b_SelectBase.Name = "b_SelectBase";
            this.b_SelectBase.UseVisualStyleBackColor = true;
            this.b_SelectBase.Click += new System.EventHandler(this.b_SelectBase_Click);
            // 
            // l_BaseLocation
            // 
            resources.ApplyResources(this.l_BaseLocation, "l_BaseLocation");
            this.l_BaseLocation.Name = "l_BaseLocation";
            // 
            // t_Comments
            // 
            resources.ApplyResources(this.t_Comments, "t_Comments");
            this.t_Comments.Name = "t_Comments";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // DefineLocation
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.t_Comments);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.l_BaseLocation);
            this.Controls.Add(this.b_SelectBase);
            this.Controls.Add(this.t_Name);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.p_MapControlPlaceholder);
            this.Name = "DefineLocation";
            this.Load += new System.EventHandler(this.DefineLocation_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
