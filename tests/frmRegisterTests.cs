/*
 * Tests open frmRegister with Open, read its result label with Result and the tick values it
 * stores under the PDS key with Ticks. The constructor deletes both keys, so each test starts with
 * no demo or registration saved.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace FastBluetoothSwitcherOptions
{
	/// <summary>
	/// Drives frmRegister as the program opens it, on an empty registry (MONO_REGISTRY_PATH).
	/// </summary>
	public class frmRegisterTests
	{
		const string PDS = "Software\\Microsoft\\PDS";
		const string Reg = "Software\\Quabevel\\FastBluetooth\\Reg";

		public frmRegisterTests()
		{
			// Passing false lets the delete pass when the key is absent, as on the first run.
			Registry.LocalMachine.DeleteSubKeyTree(PDS, false);
			Registry.LocalMachine.DeleteSubKeyTree(Reg, false);
		}

		static frmRegister Open()
		{
			frmRegister f = new frmRegister();
			f.Show();
			return f;
		}

		// lblResult is the first control that InitializeComponent adds
		static string Result(Form f)
		{
			return f.Controls[0].Text;
		}

		static long Ticks(string name)
		{
			// Ticks are stored as strings, so Convert parses them.
			return Convert.ToInt64(Registry.LocalMachine.OpenSubKey(PDS).GetValue(name));
		}

		[Fact]
		public void FirstOpeningStartsThirtyDayDemoThatLaterOpeningsKeep()
		{
			using (frmRegister f = Open())
			{
				Assert.Equal("(30 Day Demo)", Result(f));
				Assert.EndsWith("  -  30 day demo version", f.Text);
			}
			long start = Ticks("SPDS");
			// End must be 30 days after start, allowing up to one second between the two
			// timestamps.
			Assert.InRange(Ticks("EPDS") - start - TimeSpan.TicksPerDay * 30, 0, TimeSpan.TicksPerSecond);
			using (frmRegister f = Open())
			{
				Assert.Equal("(30 Day Demo)", Result(f));
			}
			// An unchanged start shows the second opening did not restart the demo.
			Assert.Equal(start, Ticks("SPDS"));
		}

		[Fact]
		public void OpeningAfterTheDemoShowsExpired()
		{
			RegistryKey k = Registry.LocalMachine.CreateSubKey(PDS);
			// A window that ended ten days ago makes the form report expiry.
			k.SetValue("SPDS", DateTime.Now.AddDays(-40).Ticks.ToString());
			k.SetValue("EPDS", DateTime.Now.AddDays(-10).Ticks.ToString());
			using (frmRegister f = Open())
			{
				Assert.Equal("(Expired)", Result(f));
			}
		}

		[Fact]
		public void RegisterRefusesMissingAndInvalidCodes()
		{
			using (frmRegister f = Open())
			{
				TextBox txtReg = f.Controls.OfType<TextBox>().Single();
				Button btnRegister = f.Controls.OfType<Button>().Single();
				btnRegister.PerformClick();
				Assert.Equal("Registration code required", Result(f));
				foreach (string code in new[] { "12343", "12340", "ab" })
				{
					txtReg.Text = code;
					btnRegister.PerformClick();
					Assert.Equal("Invalid registration code", Result(f));
					Assert.True(txtReg.Enabled && btnRegister.Enabled);
					// Rejected codes must not create the Reg key.
					Assert.Null(Registry.LocalMachine.OpenSubKey(Reg));
				}
			}
		}
	}
}
