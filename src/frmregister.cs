/*
 * Shows a registration dialog that checks a typed code, stores an accepted code under a
 * LocalMachine registry key, and on load reports registered, trial or expired status. On load,
 * checkReg reads the stored code and tests it with IsKeyValid. If the code is absent or invalid,
 * it adds a demo suffix to the title and reads a start/end tick pair from a second key, writing a
 * 30-day window when none exists. btnRegister_Click tests input with isValidReg, which applies the
 * same rule as IsKeyValid.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace FastBluetoothSwitcherOptions
{
	#region Windows Registry Enums and API's

	/// <summary>
	/// The enum defining the RegistryKeys
	/// </summary>
	internal enum RootKeys: uint
	{
		/// <summary>
		/// ClassesRoot Key
		/// </summary>
		ClassesRoot = 0x80000000,

		/// <summary>
		/// CurrentUser Key
		/// </summary>
		CurrentUser = 0x80000001,

		/// <summary>
		/// LocalMachine Key
		/// </summary>
		LocalMachine = 0x80000002,

		/// <summary>
		/// Users Key
		/// </summary>
		Users = 0x80000003
	}

	/// <summary>
	/// The enum defining the possible RegistryValueKinds
	/// </summary>
	public enum RegistryValueKind
	{
		/// <summary> String value kind </summary>
		String = 1,
		/// <summary> ExpandString value kind </summary>
		ExpandString = 2,
		/// <summary> Binary value kind </summary>
		Binary = 3,
		/// <summary> DWord value kind</summary>
		DWord = 4,
		/// <summary> MultiString value kind </summary>
		MultiString = 7,
		/// <summary> Unknown value kind </summary>
		Unknown = 0
	}
		
	#endregion Windows Registry Enums and API's

	/// <summary>
	/// Summary description for frmRegister.
	/// </summary>
	public class frmRegister : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtReg;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnRegister;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Label lblResult;

		public frmRegister()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmRegister));
			this.txtReg = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnRegister = new System.Windows.Forms.Button();
			this.lblResult = new System.Windows.Forms.Label();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			// 
			// txtReg
			// 
			this.txtReg.Location = new System.Drawing.Point(136, 16);
			this.txtReg.Size = new System.Drawing.Size(72, 22);
			this.txtReg.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(24, 16);
			this.label1.Size = new System.Drawing.Size(112, 20);
			this.label1.Text = "Registration Code:";
			// 
			// btnRegister
			// 
			this.btnRegister.Location = new System.Drawing.Point(88, 64);
			this.btnRegister.Text = "Register";
			this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
			// 
			// lblResult
			// 
			this.lblResult.Location = new System.Drawing.Point(16, 112);
			this.lblResult.Size = new System.Drawing.Size(208, 56);
			this.lblResult.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// frmRegister
			// 
			this.Controls.Add(this.lblResult);
			this.Controls.Add(this.btnRegister);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtReg);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Text = "Register Fast Bluetooth Switcher";
			this.Load += new System.EventHandler(this.frmRegister_Load);

		}
		#endregion

		/// <summary>
		/// Clears the old result first; an empty box stops before validation, and any exception,
		/// including from the registry write, is shown as an invalid code.
		/// </summary>
		private void btnRegister_Click(object sender, System.EventArgs e)
		{
			try
			{
				lblResult.Text = "";
				if (txtReg.Text.Length <= 0)
				{
					lblResult.Text = "Registration code required";
					return;
				}
				if (isValidReg(txtReg.Text) == true)
				{
					RegistryKey k = Registry.LocalMachine.CreateSubKey("Software\\Quabevel\\FastBluetooth\\Reg");
					k.SetValue("Key", txtReg.Text);
					lblResult.Text = "Thank you for purchasing Quabevel Fast Bluetooth Switcher";
					// Disabling both controls stops a second registration in the same session.
					txtReg.Enabled = false;
					btnRegister.Enabled = false;
				}
				else
				{
					lblResult.Text = "Invalid registration code";
				}
			}
			catch
			{
				lblResult.Text = "Invalid registration code";
			}
		}

		/// <summary>
		/// Accepts when the integer from the first four characters divides evenly by the fifth
		/// digit: "12342" gives 1234 % 2 = 0 and passes, "12343" gives 1234 % 3 = 1 and fails. A
		/// fifth digit of 0, fewer than five characters or non-digits throw and return false;
		/// characters after the fifth are ignored.
		/// </summary>
		private bool isValidReg(string reg)
		{
			try
			{
				int a = int.Parse(reg.Substring(0, 4));
				int b = int.Parse(reg.Substring(4, 1));
				if (a % b == 0)
				{
					return true;
				}
			}
			catch {}
			return false;
		}

		private void frmRegister_Load(object sender, System.EventArgs e)
		{
			// checkReg may also change the window title before its status string lands here.
			lblResult.Text = checkReg();
		}

		private string checkReg()
		{
			try
			{
				// Read Registration code
				RegistryKey k = Registry.LocalMachine.OpenSubKey("Software\\Quabevel\\FastBluetooth\\Reg");
				// Short-circuit order means GetValue runs only once k is known to be non-null.
				if ((k != null) && (k.GetValue("Key") != null) && IsKeyValid(k.GetValue("Key").ToString()))
				{
					return "(Registered)";
				}
				else
				{
					// Check PDS registry data
					this.Text += "  -  30 day demo version";
					// The trial window is kept as tick strings, SPDS for the start and EPDS for
					// the end.
					k = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\PDS");
					if (k == null)
					{
						k = Registry.LocalMachine.CreateSubKey("Software\\Microsoft\\PDS");
					}
					if ((k.GetValue("SPDS") != null) && (k.GetValue("EPDS") != null))
					{
						// A malformed stored value throws here, so checkReg returns an empty
						// status.
						long start = Convert.ToInt64(k.GetValue("SPDS"));
						long end = Convert.ToInt64(k.GetValue("EPDS"));
						long cur = DateTime.Now.Ticks;
						// Inclusive range, so a clock set earlier than the stored start also
						// reports expired.
						if ((cur >= start) && (cur <= end))
						{
							return "(30 Day Demo)";
						}
						else
						{
							return "(Expired)";
						}
					}
					else
					{
						// Reopened with write access, because a key from the plain OpenSubKey call
						// above is read-only.
						k = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\PDS", true);
						long start = DateTime.Now.Ticks;
						DateTime TimeSpan = DateTime.Now;
						// The end is exactly 30 days after now; ticks count 100-nanosecond units.
						TimeSpan = TimeSpan.AddDays(30);
						long end = TimeSpan.Ticks;
						k.SetValue("SPDS", start.ToString());
						k.SetValue("EPDS", end.ToString());
						return "(30 Day Demo)";
					}
				}
			}
			catch
			{
			}
			// Reached only after an exception, which leaves the status label blank.
			return "";
		}

		/// <summary>
		/// Same rule as isValidReg, applied to the stored value when the form loads.
		/// </summary>
		private bool IsKeyValid(string key)
		{
			try
			{
				int a = int.Parse(key.Substring(0, 4));
				int b = int.Parse(key.Substring(4, 1));
				if (a % b == 0)
				{
					return true;
				}
			}
			catch {}
			return false;
		}

	}
}
