// Stand-in for Excel 2003 and its primary interop assembly (Microsoft.Office.Interop.Excel),
// which this machine lacks. It holds only what ExcelSettings uses. Like Excel, it keeps each
// value where a new instance reads it back: under HKEY_CURRENT_USER\Software\Microsoft\Office\11.0\Excel,
// in a key named for the object and a value named for the property.
using Microsoft.Win32;

namespace Microsoft.Office.Interop.Excel
{
	public class SmartTagRecognizers
	{
		private const string StoreKey = @"Software\Microsoft\Office\11.0\Excel\SmartTagRecognizers";

		public bool Recognize
		{
			get
			{
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(StoreKey))
				{
					return key == null || (int)key.GetValue("Recognize", 1) != 0;
				}
			}
			set
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(StoreKey))
				{
					key.SetValue("Recognize", value ? 1 : 0);
				}
			}
		}
	}

	public interface Application
	{
		SmartTagRecognizers SmartTagRecognizers { get; }
		void Quit();
	}

	public class ApplicationClass : Application
	{
		private SmartTagRecognizers _smartTagRecognizers = new SmartTagRecognizers();

		public SmartTagRecognizers SmartTagRecognizers
		{
			get { return _smartTagRecognizers; }
		}

		public void Quit()
		{
		}
	}
}
