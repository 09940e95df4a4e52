namespace HQ.Guardsman
{
    partial class GMMapControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.wb_Map = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // wb_Map
            // 
            this.wb_Map.AllowNavigation = false;
            this.wb_Map.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.wb_Map.Location = new System.Drawing.Point(0, 0);
            this.wb_Map.Margin = new System.Windows.Forms.Padding(0);
            this.wb_Map.MinimumSize = new System.Drawing.Size(20, 20);
            this.wb_Map.Name = "wb_Map";
            this.wb_Map.ScriptErrorsSuppressed = true;
            this.wb_Map.ScrollBarsEnabled = false;
            this.wb_Map.Size = new System.Drawing.Size(818, 613);
            this.wb_Map.TabIndex = 0;
            // 
            // GMMapControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.wb_Map);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "GMMapControl";
            this.Size = new System.Drawing.Size(818, 613);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.WebBrowser wb_Map;
    }
}
