using System;
using System.Windows.Forms;

namespace ChooseFromSetup
{
	static class Program
	{
		// The transport agent's name, which also names its DLL and its factory.
		public static string sAppName = "ChooseFrom";
		public static string sSetupTitle = "ChooseFrom Setup";

		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new Form1());
		}
	}
}
