using System;
using System.Windows.Forms;

namespace Microsoft.Samples.Office.STExplorer
{
	/// <summary>
	/// Starts the global smart tag settings dialog.
	/// </summary>
	public class Program
	{
		/// <summary>
		/// Required so WinForms dialogs, including ColorDialog, run on an STA thread.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			using (SystemSettingsForm form = new SystemSettingsForm())
			{
				form.ShowDialog();
			}
		}
	}
}
