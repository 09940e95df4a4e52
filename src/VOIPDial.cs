/*
 * Places a phone call by sending a web request to a dial URL template that the server supplies.
 * The static Dial overloads read the stored VOIP settings and either dial at once or show this
 * form so the user can review them. Clicking the form's dial button can save the settings, then
 * calls the same DialNow path. DialNow fills the template with URL-escaped values, reads the
 * response and shows a message box on failure. The Async variants run the matching method on a
 * started Task.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Net;
using HQ.Data_Access;
using HQ.App;
using System.Threading.Tasks;

namespace HQ
{
	/// <summary>
	/// Summary description for VOIPDial.
	/// </summary>
	public class VOIPDial : System.Windows.Forms.Form
	{
		private ConnMgr mConnMgr;
		private PrimaryKey.EOwner mOwner;
		private PrimaryKey mOwnerKey;

		private System.Windows.Forms.TextBox t_VOIPPhoneNum;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox t_VOIPPWD;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox t_VOIPUID;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button b_Dial;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.TextBox t_ToPhoneNum;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox cb_SaveSettings;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		//------------------------------------------------------------------------
		public VOIPDial(ConnMgr inConnMgr, string inToPhoneNum, bool inAllowEditingToNumber = false, PrimaryKey.EOwner inOwner = PrimaryKey.EOwner.eUnknown, PrimaryKey inOwnerKey = null)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			mOwner = inOwner;
			mOwnerKey = inOwnerKey;

			// A null number becomes empty, so the comparison below and the formatting calls get a
			// string.
			if (inToPhoneNum == null) {
				inToPhoneNum = "";
			}

			t_VOIPUID.Text = Settings.GetSetting(mConnMgr, "VOIP USERID", "");
			t_VOIPPWD.Text = Settings.GetSetting(mConnMgr, "VOIP PASSWORD", "");
			t_VOIPPhoneNum.Text = PhoneNumFilter.Format(Settings.GetSetting(mConnMgr, "VOIP DEF NUMBER", ""));
			t_ToPhoneNum.Text = PhoneNumFilter.Format(inToPhoneNum);
			// If a target number is given, the field is locked unless the caller allows editing.
			// If none is given, the field stays editable so the user can type one.
			if (inToPhoneNum != "")
			{
				t_ToPhoneNum.Enabled = inAllowEditingToNumber;
				Text = "Preparing to dial " + t_ToPhoneNum.Text;
			}
			else
			{
				Text = "VOIP Dial";
			}
		}

		//------------------------------------------------------------------------
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VOIPDial));
			t_VOIPPhoneNum = new System.Windows.Forms.TextBox();
			label3 = new System.Windows.Forms.Label();
			t_VOIPPWD = new System.Windows.Forms.TextBox();
			label2 = new System.Windows.Forms.Label();
			t_VOIPUID = new System.Windows.Forms.TextBox();
			label1 = new System.Windows.Forms.Label();
			label4 = new System.Windows.Forms.Label();
			b_Dial = new System.Windows.Forms.Button();
			b_Cancel = new System.Windows.Forms.Button();
			t_ToPhoneNum = new System.Windows.Forms.TextBox();
			label5 = new System.Windows.Forms.Label();
			cb_SaveSettings = new System.Windows.Forms.CheckBox();
			SuspendLayout();
			resources.ApplyResources(t_VOIPPhoneNum, "t_VOIPPhoneNum");
			t_VOIPPhoneNum.Name = "t_VOIPPhoneNum";
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			resources.ApplyResources(t_VOIPPWD, "t_VOIPPWD");
			t_VOIPPWD.Name = "t_VOIPPWD";
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			resources.ApplyResources(t_VOIPUID, "t_VOIPUID");
			t_VOIPUID.Name = "t_VOIPUID";
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			resources.ApplyResources(label4, "label4");
			label4.Name = "label4";
			resources.ApplyResources(b_Dial, "b_Dial");
			b_Dial.Name = "b_Dial";
			b_Dial.Click += new System.EventHandler(b_Dial_Click);
			resources.ApplyResources(b_Cancel, "b_Cancel");
			b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			b_Cancel.Name = "b_Cancel";
			resources.ApplyResources(t_ToPhoneNum, "t_ToPhoneNum");
			t_ToPhoneNum.Name = "t_ToPhoneNum";
			resources.ApplyResources(label5, "label5");
			label5.Name = "label5";
			resources.ApplyResources(cb_SaveSettings, "cb_SaveSettings");
			cb_SaveSettings.Name = "cb_SaveSettings";
			AcceptButton = b_Dial;
			resources.ApplyResources(this, "$this");
			CancelButton = b_Cancel;
			ControlBox = false;
			Controls.Add(cb_SaveSettings);
			Controls.Add(t_ToPhoneNum);
			Controls.Add(label5);
			Controls.Add(b_Cancel);
			Controls.Add(b_Dial);
			Controls.Add(label4);
			Controls.Add(t_VOIPPhoneNum);
			Controls.Add(label3);
			Controls.Add(t_VOIPPWD);
			Controls.Add(label2);
			Controls.Add(t_VOIPUID);
			Controls.Add(label1);
			Name = "VOIPDial";
			ShowInTaskbar = false;
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion

		//------------------------------------------------------------------------
		private void b_Dial_Click(object sender, EventArgs e)
		{
			// Settings are saved before dialing, so they persist even if the call fails. The
			// default number is stored stripped and is formatted again when the dialog loads.
			if (cb_SaveSettings.Checked)
			{
				Settings.SaveSetting(mConnMgr, "VOIP USERID", t_VOIPUID.Text);
				Settings.SaveSetting(mConnMgr, "VOIP PASSWORD", t_VOIPPWD.Text);
				Settings.SaveSetting(mConnMgr, "VOIP DEF NUMBER", PhoneNumFilter.Strip(t_VOIPPhoneNum.Text));
			}
			// On failure the dialog stays open for correction; DialNow has already shown the
			// error.
			if (DialNow(mConnMgr, t_VOIPUID.Text, t_VOIPPWD.Text, PhoneNumFilter.Strip(t_ToPhoneNum.Text), PhoneNumFilter.Strip(t_VOIPPhoneNum.Text), mOwner, mOwnerKey))
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		//------------------------------------------------------------------------
		//------------------------------------------------------------------------
		//------------------------------------------------------------------------

		public static bool Dial(ConnMgr inConnMgr, string inToNum, bool inDialNow, PrimaryKey.EOwner inOwner = PrimaryKey.EOwner.eUnknown, PrimaryKey inOwnerKey = null)
		{
			string uid = Settings.GetSetting(inConnMgr, "VOIP USERID", "");
			string pwd = Settings.GetSetting(inConnMgr, "VOIP PASSWORD", "");
			string defnum = Settings.GetSetting(inConnMgr, "VOIP DEF NUMBER", "");
			bool shiftKeyDownToShowDialog = App.Utilities.IsShiftKeyDown();
			// The dialog is forced when Shift is held or when any of the three stored settings is
			// empty.
			shiftKeyDownToShowDialog = shiftKeyDownToShowDialog || uid.Length == 0 || pwd.Length == 0 || defnum.Length == 0;

			// When inDialNow is false, the dialog is always shown, whatever the settings.
			if (inDialNow && !shiftKeyDownToShowDialog)
			{
				// Dial immediately and don't put up the dialog
				return DialNow(inConnMgr, uid, pwd, inToNum, defnum, inOwner, inOwnerKey);
			}
			else
			{
				// Passing false locks a supplied target number in the dialog.
				VOIPDial dlg = new VOIPDial(inConnMgr, inToNum, false, inOwner, inOwnerKey);
				return (dlg.ShowDialog() == DialogResult.OK);
			}
		}
		//------------------------------------------------------------------------
		public static Task<bool> DialAsync(ConnMgr inConnMgr, string inToNum, bool inDialNow, PrimaryKey.EOwner inOwner = PrimaryKey.EOwner.eUnknown, PrimaryKey inOwnerKey = null)
		{
			// The Task is created and started right away on the default scheduler, and the lambda
			// captures the arguments as passed.
			Task<bool> task = new Task<bool>(() => Dial(inConnMgr, inToNum, inDialNow, inOwner, inOwnerKey));
			task.Start();
			return task;  // Will return an eventual result
		}

		//------------------------------------------------------------------------
		// if shift key is down then it will put up the dialog
		public static bool Dial(ConnMgr inConnMgr, string inToNum, PrimaryKey.EOwner inOwner = PrimaryKey.EOwner.eUnknown, PrimaryKey inOwnerKey = null)
		{
			string uid = Settings.GetSetting(inConnMgr, "VOIP USERID", "");
			string pwd = Settings.GetSetting(inConnMgr, "VOIP PASSWORD", "");
			string defnum = Settings.GetSetting(inConnMgr, "VOIP DEF NUMBER", "");
			bool shiftKeyDownToShowDialog = App.Utilities.IsShiftKeyDown();
			// Behaves like the other Dial overload with inDialNow set to true.
			if (!shiftKeyDownToShowDialog && uid.Length>0 && pwd.Length>0 && defnum.Length>0)
			{
				// Dial immediately and don't put up the dialog
				return DialNow(inConnMgr, uid, pwd, inToNum, defnum, inOwner, inOwnerKey);
			}
			else
			{
				VOIPDial dlg = new VOIPDial(inConnMgr, inToNum, false, inOwner, inOwnerKey);
				return (dlg.ShowDialog() == DialogResult.OK);
			}
		}
		//------------------------------------------------------------------------
		public static Task<bool> DialAsync(ConnMgr inConnMgr, string inToNum, PrimaryKey.EOwner inOwner = PrimaryKey.EOwner.eUnknown, PrimaryKey inOwnerKey = null)
		{
			Task<bool> task = new Task<bool>(() => Dial(inConnMgr, inToNum, inOwner, inOwnerKey));
			task.Start();
			return task;  // Will return an eventual result
		}

		//------------------------------------------------------------------------
		protected static bool DialNow(ConnMgr inConnMgr, string inUID, string inPWD, string inToNum, string inFromNum, PrimaryKey.EOwner inOwner = PrimaryKey.EOwner.eUnknown, PrimaryKey inOwnerKey = null)
		{
			try
			{
				inUID = inConnMgr.UserName;
				inPWD = inConnMgr.LoginPassword;
				// The template takes {0} user, {1} password, {2} target, {3} source, {4} owner
				// type and {5} owner key index. A null template makes String.Format throw, and the
				// catch below reports it.
				string url = inConnMgr.GetServerValue("VOIPDialURL", null);
                if (inOwner.Equals(PrimaryKey.EOwner.eUnknown) || inOwnerKey==null)
                {
                    // Without both an owner type and a key, the two owner slots are filled with
                    // empty strings.
                    url = String.Format(url, EncodeUrlValue(inUID), EncodeUrlValue(inPWD), EncodeUrlValue(inToNum), EncodeUrlValue(inFromNum), "", "");
                }
				else
                {
                    // The owner enum is sent as its integer value, together with the key's Index.
                    url = String.Format(url, EncodeUrlValue(inUID), EncodeUrlValue(inPWD), EncodeUrlValue(inToNum), EncodeUrlValue(inFromNum), (int) inOwner, inOwnerKey.Index);
                }
				WebRequest req = WebRequest.Create(url);
				WebResponse resp = req.GetResponse();
				StreamReader sr = new StreamReader(resp.GetResponseStream());
				string result = sr.ReadToEnd();
				sr.Close();
				// Any response starting with "Error" is a failure and its text is shown as-is;
				// every other response, including an empty one, counts as success.
				if (result.StartsWith("Error"))
				{
					MessageBox.Show(result, "Dial Error");
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				// Network, URL and formatting errors all end here and return false after the
				// message.
				MessageBox.Show("An error occurred while dialing.\n\n" + ex.Message, "Dial Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			return false;
		}
		//------------------------------------------------------------------------
		private static string EncodeUrlValue(string inValue)
		{
			// Escaping keeps reserved characters from breaking the query: "a&b" becomes "a%26b".
			// Null becomes empty.
			return inValue == null ? "" : Uri.EscapeDataString(inValue);
		}
		//------------------------------------------------------------------------
		public Task<bool> DialNowAsync(ConnMgr inConnMgr, string inUID, string inPWD, string inToNum, string inFromNum, PrimaryKey.EOwner inOwner = PrimaryKey.EOwner.eUnknown, PrimaryKey inOwnerKey = null)
		{
			// This is an instance method, but it only wraps the static DialNow and uses no form
			// state.
			Task<bool> task = new Task<bool>(() => DialNow(inConnMgr, inUID, inPWD, inToNum, inFromNum, inOwner, inOwnerKey));
			task.Start();
			return task;  // Will return an eventual result
		}

	}
}
