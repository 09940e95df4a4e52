/*
 * A user control that lets one uniform type be chosen by color and size and given a quantity. The
 * checkout form reads the result through Quantity, SelectedKey and SelectedDescr. Building the
 * color menu selects a color, whose change event rebuilds the size menu, and size changes fill in
 * the default quantity. The mSettingUI counter marks code-driven updates so that nested change
 * events neither refill the quantity nor count as user edits. mDefQtySet records whether the
 * quantity box still holds a default.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
	public class UniformCheckoutPanel : System.Windows.Forms.UserControl
	{
		private UniformType mType;
		private bool mDefQtySet = true;
		private int mSettingUI;

		public UniformCheckoutPanel(UniformType inType)
		{
			InitializeComponent();
			new DigitFilter(t_Qty);
			mType = inType;
			l_Type.Text = inType.Descr;
			BuildColorMenu();
		}


		/// <summary>
		/// Empty text counts as 0; any other text goes to int.Parse, so it must be a whole number
		/// within int range.
		/// </summary>
		public int Quantity
		{
			get 
			{
				if (t_Qty.Text.Length != 0)
					return int.Parse(t_Qty.Text);
				return 0;
			}
		}

		/// <summary>
		/// Needs a selected size; with none, SelectedItem is null and reading Key throws.
		/// </summary>
		public PrimaryKey SelectedKey
		{
			get { return ((UniformSize)cb_Size.SelectedItem).Key; }
		}

		public string SelectedDescr
		{
			get { return ((UniformSize)cb_Size.SelectedItem).FullDescr; }
		}

		protected void BuildColorMenu()
		{
			mSettingUI++;
			int index = 0;
			// A lower rank wins: navy 10, white or black 20, silver 30, compared ignoring case,
			// and the first color at the best rank is kept. Example: Silver, Black, Navy, White
			// selects Navy at index 2; with none of these, index 0.
			int best = 999;
			foreach (UniformColor uc in mType.Colors)
			{
				if (best > 10 && string.Compare(uc.Descr, "navy", true) == 0)
				{
					index = cb_Color.Items.Count;
					best = 10;
				}
				else if (best > 20 && string.Compare(uc.Descr, "white", true) == 0)
				{
					index = cb_Color.Items.Count;
					best = 20;
				}
				else if (best > 20 && string.Compare(uc.Descr, "black", true) == 0)
				{
					index = cb_Color.Items.Count;
					best = 20;
				}
				else if (best > 30 && string.Compare(uc.Descr, "silver", true) == 0)
				{
					index = cb_Color.Items.Count;
					best = 30;
				}
				cb_Color.Items.Add(uc);
			}
			if (cb_Color.Items.Count > 0)
				cb_Color.SelectedIndex = index;
			// A single color cannot be changed, so the menu is disabled.
			cb_Color.Enabled = (cb_Color.Items.Count > 1);
			mSettingUI--;
		}

		protected void BuildSizeMenu()
		{
			mSettingUI++;
			cb_Size.Items.Clear();
			if (cb_Color.SelectedIndex == -1)
			{
				cb_Size.Enabled = false;
				t_Qty.Enabled = false;
			}
			else
			{
				UniformColor color = (UniformColor)cb_Color.SelectedItem;
				int index = 0;
				foreach (UniformSize us in color.Sizes)
				{
					// The last size flagged as default selection wins; with none flagged the first
					// size is selected.
					if (us.DefaultSelection)
						index = cb_Size.Items.Count;
					cb_Size.Items.Add(us);
				}
				if (cb_Size.Items.Count > 0)
					cb_Size.SelectedIndex = index;
				cb_Size.Enabled = (cb_Size.Items.Count > 1);
				t_Qty.Enabled = true;
			}
			mSettingUI--;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UniformCheckoutPanel));
			this.l_Type = new System.Windows.Forms.Label();
			this.cb_Color = new System.Windows.Forms.ComboBox();
			this.cb_Size = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.t_Qty = new System.Windows.Forms.TextBox();
			this.b_Qty1 = new System.Windows.Forms.Button();
			this.b_Qty2 = new System.Windows.Forms.Button();
			this.b_Qty0 = new System.Windows.Forms.Button();
			this.b_QtyDef = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// l_Type
			// 
			resources.ApplyResources(this.l_Type, "l_Type");
			this.l_Type.Name = "l_Type";
			// 
			// cb_Color
			// 
			resources.ApplyResources(this.cb_Color, "cb_Color");
			this.cb_Color.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Color.Name = "cb_Color";
			this.cb_Color.SelectedIndexChanged += new System.EventHandler(this.cb_Color_SelectedIndexChanged);
			// 
			// cb_Size
			// 
			resources.ApplyResources(this.cb_Size, "cb_Size");
			this.cb_Size.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Size.Name = "cb_Size";
			this.cb_Size.SelectedIndexChanged += new System.EventHandler(this.cb_Size_SelectedIndexChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// t_Qty
			// 
			resources.ApplyResources(this.t_Qty, "t_Qty");
			this.t_Qty.Name = "t_Qty";
			this.t_Qty.TextChanged += new System.EventHandler(this.t_Qty_TextChanged);
			// 
			// b_Qty1
			// 
			resources.ApplyResources(this.b_Qty1, "b_Qty1");
			this.b_Qty1.Name = "b_Qty1";
			this.b_Qty1.Click += new System.EventHandler(this.b_Qty1_Click);
			// 
			// b_Qty2
			// 
			resources.ApplyResources(this.b_Qty2, "b_Qty2");
			this.b_Qty2.Name = "b_Qty2";
			this.b_Qty2.Click += new System.EventHandler(this.b_Qty2_Click);
			// 
			// b_Qty0
			// 
			resources.ApplyResources(this.b_Qty0, "b_Qty0");
			this.b_Qty0.Name = "b_Qty0";
			this.b_Qty0.Click += new System.EventHandler(this.b_Qty0_Click);
			// 
			// b_QtyDef
			// 
			resources.ApplyResources(this.b_QtyDef, "b_QtyDef");
			this.b_QtyDef.Name = "b_QtyDef";
			this.b_QtyDef.Click += new System.EventHandler(this.b_QtyDef_Click);
			// 
			// UniformCheckoutPanel
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.b_QtyDef);
			this.Controls.Add(this.b_Qty0);
			this.Controls.Add(this.b_Qty2);
			this.Controls.Add(this.b_Qty1);
			this.Controls.Add(this.t_Qty);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cb_Size);
			this.Controls.Add(this.cb_Color);
			this.Controls.Add(this.l_Type);
			this.Name = "UniformCheckoutPanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private System.Windows.Forms.Label l_Type;
		private System.Windows.Forms.ComboBox cb_Color;
		private System.Windows.Forms.ComboBox cb_Size;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox t_Qty;
		private System.Windows.Forms.Button b_Qty1;
		private System.Windows.Forms.Button b_Qty2;
		private System.Windows.Forms.Button b_Qty0;
		private System.Windows.Forms.Button b_QtyDef;
		private System.ComponentModel.Container components;

		private void cb_Color_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			BuildSizeMenu();
			DefaultQty(false);
		}

		private void b_Qty1_Click(object sender, System.EventArgs e)
		{
			t_Qty.Text = "1";
		}

		private void b_Qty2_Click(object sender, System.EventArgs e)
		{
			t_Qty.Text = "2";
		}

		private void b_Qty0_Click(object sender, System.EventArgs e)
		{
			t_Qty.Text = "";
		}

		private void DefaultQty(bool inForce)
		{
			if (mSettingUI != 0)
				return;
			if (cb_Size.SelectedIndex < 0)
				return;
			// A quantity set by the user is kept unless forced. For example, after clicking 2 and
			// then changing size, the box still shows 2.
			if (t_Qty.Text.Length > 0 && mDefQtySet == false && inForce == false)
				return;

			// Raising mSettingUI keeps the resulting TextChanged event from clearing mDefQtySet.
			mSettingUI++;
			UniformSize size = (UniformSize)cb_Size.SelectedItem;
			if (size.DefaultCheckout == 0)
				t_Qty.Text = "";
			else
				t_Qty.Text = size.DefaultCheckout.ToString();
			mDefQtySet = true;
			mSettingUI--;
		}

		private void b_QtyDef_Click(object sender, System.EventArgs e)
		{
			DefaultQty(true);
		}

		private void cb_Size_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			DefaultQty(false);
		}

		/// <summary>
		/// Any text change made outside a counted update marks the quantity as user-set, including
		/// those from the 1, 2 and clear buttons.
		/// </summary>
		private void t_Qty_TextChanged(object sender, System.EventArgs e)
		{
			if (mSettingUI != 0)
				return;
			mDefQtySet = false;
		}
	}
}
