/*
 * Runs the registration form as the application's main window.
 */
using System;
using System.Windows.Forms;

namespace FastBluetoothSwitcherOptions
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new frmRegister());
		}
	}
}
