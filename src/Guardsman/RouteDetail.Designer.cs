namespace HQ.Guardsman
{
    partial class RouteDetail
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RouteDetail));
            this.lv_Detail = new System.Windows.Forms.ListView();
            this.ch_Time = new System.Windows.Forms.ColumnHeader();
            this.ch_Action = new System.Windows.Forms.ColumnHeader();
            this.ch_Lat = new System.Windows.Forms.ColumnHeader();
            this.ch_Lon = new System.Windows.Forms.ColumnHeader();
            this.ch_Travel = new System.Windows.Forms.ColumnHeader();
            this.ch_Speed = new System.Windows.Forms.ColumnHeader();
            this.ch_Waypoint = new System.Windows.Forms.ColumnHeader();
            this.ch_Dist = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // lv_Detail
            // 
            resources.ApplyResources(this.lv_Detail, "lv_Detail");
            this.lv_Detail.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Time,
            this.ch_Action,
            this.ch_Lat,
            this.ch_Lon,
            this.ch_Travel,
            this.ch_Speed,
            this.ch_Waypoint,
            this.ch_Dist});
            this.lv_Detail.FullRowSelect = true;
            this.lv_Detail.Name = "lv_Detail";
            this.lv_Detail.UseCompatibleStateImageBehavior = false;
            this.lv_Detail.View = System.Windows.Forms.View.Details;
            // 
            // ch_Time
            // 
            resources.ApplyResources(this.ch_Time, "ch_Time");
            // 
            // ch_Action
            // 
            resources.ApplyResources(this.ch_Action, "ch_Action");
            // 
            // ch_Lat
            // 
            resources.ApplyResources(this.ch_Lat, "ch_Lat");
            // 
            // ch_Lon
            // 
            resources.ApplyResources(this.ch_Lon, "ch_Lon");
            // 
            // ch_Travel
            // 
            resources.ApplyResources(this.ch_Travel, "ch_Travel");
            // 
            // ch_Speed
            // 
            resources.ApplyResources(this.ch_Speed, "ch_Speed");
            // 
            // ch_Waypoint
            // 
            resources.ApplyResources(this.ch_Waypoint, "ch_Waypoint");
            // 
            // ch_Dist
            // 
            resources.ApplyResources(this.ch_Dist, "ch_Dist");
            // 
            // RouteDetail
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lv_Detail);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RouteDetail";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ListView lv_Detail;
        private System.Windows.Forms.ColumnHeader ch_Time;
        private System.Windows.Forms.ColumnHeader ch_Action;
        private System.Windows.Forms.ColumnHeader ch_Lat;
        private System.Windows.Forms.ColumnHeader ch_Lon;
        private System.Windows.Forms.ColumnHeader ch_Travel;
        private System.Windows.Forms.ColumnHeader ch_Waypoint;
        private System.Windows.Forms.ColumnHeader ch_Dist;
        private System.Windows.Forms.ColumnHeader ch_Speed;
    }
}
