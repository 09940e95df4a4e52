/*
 * Declares an empty form built from designer resources, which applies its stored resources and
 * font scaling and disposes its component container.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
	public class DefineDocTypes : Form
	{
		private IContainer components;

		public DefineDocTypes()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(HQ.DefineDocTypes));
			this.SuspendLayout();
			componentResourceManager.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Name = "DefineDocTypes";
			this.ResumeLayout(false);
		}
	}
}
