using System;
using System.Text;
using Microsoft.Win32;
using Microsoft.Office.Interop.SmartTag;

namespace Microsoft.Samples.Office.DORTATOR
{
	#region AppStatus Definitions
	/// <summary>
	/// Possible status of an application.
	/// </summary>
	/// <remarks>We don't want this enumeration changed, the CmdLine SDK sample relies on this definition for disabling apps via the command line.</remarks>
	public enum ApplicationStatus : int
	{
		/// <summary>
		/// Application Enabled
		/// </summary>
		Enabled = 0,

		/// <summary>
		/// Application Disabled
		/// </summary>
		Disabled = 1,

		/// <summary>
		/// Application Crashed
		/// </summary>
		Crashed = 2
	}
	
	#region AppStatusItem Class
	/// <summary>
	/// Object that manages an item of application status and knows how to properly store it.
	/// </summary>
	public class AppStatusItem : MarshalByRefObject
	{
		#region member variables
		/// <summary>
		/// Registry key name 
		/// </summary>
		protected string _appName = String.Empty;

		/// <summary>
		/// Common program name.
		/// </summary>
		protected string _commonAppName = String.Empty;

		/// <summary>
		/// Application status
		/// </summary>
		protected ApplicationStatus _appStatus = ApplicationStatus.Enabled;

		/// <summary>
		/// The originally retrieved status in case we want to reset it.
		/// </summary>
		protected ApplicationStatus _initialStatus = ApplicationStatus.Enabled;
		#endregion

		#region methods

		/// <summary>
		/// Constructor that builds the item with the specified status.
		/// </summary>
		/// <param name="appName">string, the official process name (e.g. WinWord)</param>
		/// <param name="commonName">string, the process name that the officials call it (e.g. Word)</param>
		/// <param name="status">ApplicationStatus, {enumeration} the official status of the app.</param>
		public AppStatusItem(string appName, string commonName, ApplicationStatus status)
		{
			_appName = appName;
			_commonAppName = commonName;
			_appStatus = status;
			// Both statuses start equal, so a new item is not dirty.
			_initialStatus = status;
		}
		#endregion

		#region properties
		
		/// <summary>
		/// GET: The process name (registry key name).
		/// </summary>
		public string AppName
		{
			get
			{
				return _appName;
			}
		}

		/// <summary>
		/// GET: The common name of the process (i.e. with a space in the name).
		/// </summary>
		public string CommonName
		{
			get
			{
				return _commonAppName;
			}
		}

		/// <summary>
		/// GET: Verify that the current value is different than the original value for deciding to save.
		/// SET: Only settable to false to reset the value upon save.
		/// </summary>
		public bool IsDirty
		{
			get
			{
				// Compare the initial status with the current one, if they are different 
				// then we have been changed.
				if (_appStatus != _initialStatus)
				{
					return true;
				}
				return false;
			}
			set
			{
				// Only allow value of false which is then to reset the baseline value for the current status.
				if (!value)
				{
					_initialStatus = _appStatus;
				}
				else
				{
					throw new InvalidOperationException("Unable to set the IsDirty property to true, " +
						"changing a value on this collection will accomplish that.");
				}
			}
		}

		/// <summary>
		/// Method to reset the value back to it's original status.
		/// </summary>
		public void Reset()
		{
			// The baseline is left alone, so IsDirty reads false again afterwards.
			_appStatus = _initialStatus;
		}

		/// <summary>
		/// GET: The current status of the program
		/// SET: The new status of the program.
		/// </summary>
		public ApplicationStatus AppStatus
		{
			get
			{
				return _appStatus;
			}
			set
			{
				_appStatus = value;
			}
		}
		#endregion
	}
	#endregion
	#region AppStatusCollection Class
	/// <summary>
	/// Class that manages a collection of application status items.
	/// </summary>
	public class AppStatusCollection : MarshalByRefObject
	{
		#region member variables
		/// <summary>
		/// Is this a valid collection?  Initially true, set to false by the constructor to indicate a problem.
		/// This way we can use the constructor to always create a new instance even on error
		/// </summary>
		protected bool _isValid = true;

		/// <summary>
		/// Registry key name.
		/// </summary>
		protected string _regKeyName = String.Empty;

		/// <summary>
		/// Array of available items for the collection.
		/// </summary>
		protected AppStatusItem[] _items = new AppStatusItem[] 
		{
			new AppStatusItem("OMain", "Access", ApplicationStatus.Enabled), 
			new AppStatusItem("XLMAIN", "Excel", ApplicationStatus.Enabled),
			new AppStatusItem("PPFrameClass", "PowerPoint", ApplicationStatus.Enabled),
			new AppStatusItem("IEFrame", "Internet Explorer", ApplicationStatus.Enabled),
			new AppStatusItem("OpusApp", "Word", ApplicationStatus.Enabled)
		};
		#endregion

		#region methods

		#region constructors

		/// <summary>
		/// Constructor that opens the specified registry key and reads the relevant information.
		/// </summary>
		/// <param name="keyText">string, representing the registry key text to open (i.e. returned by BuildRegistryKeyString)</param>
		public AppStatusCollection(string keyText)
		{
			// Store away the registry key so we can compare to it on save.
			_regKeyName = keyText;

			// Retrieve the save key from the registry.
			RegistryKey saveKey = GetSaveKey(false);
			// The key is opened for writing. A missing key leaves every item Enabled and the
			// collection valid.
			if (saveKey != null)
			{
				// Build the item collection with the application statuses.
				BuildStatusStrings(saveKey);
				saveKey.Close();
			}
		}

		/// <summary>
		/// Build a collection of program items based upon any existing state
		/// information.
		/// </summary>
		/// <param name="stKey">RegistryKey, the hive and subkey name of the status information.</param>
		public AppStatusCollection(RegistryKey stKey)
		{
			// Store away the registry key so we can compare to it on save.
			_regKeyName = stKey.Name;

			// Build the item collection with the application statuses.
			BuildStatusStrings(stKey);
		}
		#endregion

		#region item retrieval services
		
		/// <summary>
		/// GET: The number of items in the collection
		/// </summary>
		public int Count
		{
			get
			{
				// Always the five fixed items, whatever the registry holds.
				return _items.Length;
			}
		}

		/// <summary>
		/// GET: The AppStatusItem at the specified location.
		/// </summary>
		public AppStatusItem this[int i]
		{
			get 
			{
				// Indexes count from zero, in the fixed order Access, Excel, PowerPoint, Internet
				// Explorer, Word.
				if (i < 0 || i >= _items.Length)
				{
					throw new System.ArgumentException("The index provided is outside the range of available items.");
				}
				return _items[i];
			}
		}
		#endregion
		#region properties - single dummy property right now

		/// <summary>
		/// GET: A string of comma-delimited program names that are enabled.  Empty is returned if all are disabled.
		/// </summary>
		/// <returns></returns>
		public string GetEnabledApplicationNames()
		{
			StringBuilder progNames = new StringBuilder();

			// Iterate the collection and read the process names that are enabled, for those then append them to the string.
			foreach (AppStatusItem statusItem in _items)
			{
				// Names are appended in the fixed item order, each followed by ", ".
				if (statusItem.AppStatus == ApplicationStatus.Enabled)
				{
					progNames.Append(statusItem.CommonName + ", ");
				}
			}

			// Chop the trailing comma and space off to get the cleanly formatted string, if nothing is there then return a special string
			// that says all applications are disabled.
			string retVal = progNames.ToString();
			// With Excel and Word enabled the text is "Excel, Word, " (13 characters), and
			// dropping the last two gives "Excel, Word". Every name is at least four characters,
			// so any non-empty text passes this test.
			if (retVal.Length > 3)
			{
				return retVal.Substring(0, retVal.Length - 2);
			}
			if (retVal.Length == 0)
			{
				return "All Applications Disabled";
			}
			return retVal;
		}
		#endregion

		#region support methods

		/// <summary>
		/// Read the status from the registry for the items that we examine.  This may come either from the
		/// SmartTagActionNames or SmartTagActionTypeNames registry keys.
		/// </summary>
		/// <param name="stKey">RegistryKey, the actual registry to open for examination.</param>
		protected void BuildStatusStrings(RegistryKey stKey)
		{
			// Iterate the array of items and read the numeric entry that represents the status.
			foreach (AppStatusItem statusItem in _items)
			{
				try
				{
					// A missing value reads as Enabled, and a number outside the enumeration is
					// kept as it is. A value of another registry type fails the int cast. That
					// leaves the item at its previous status and marks the whole collection
					// invalid.
					statusItem.AppStatus = (ApplicationStatus)((int)(stKey.GetValue(statusItem.AppName, (int)ApplicationStatus.Enabled)));
					// The value just read becomes the baseline, so loading never counts as a
					// change.
					statusItem.IsDirty = false;
				}
				catch (System.Exception)
				{
					_isValid = false;
				}
			}
		}

		/// <summary>
		/// Build the registry key string from the original specified key text.
		/// </summary>
		/// <param name="create">bool, true to create the key when it does not exist yet.</param>
		/// <returns>RegistryKey, {type} reference to the open registry key.</returns>
		protected RegistryKey GetSaveKey(bool create)
		{
			// Verify that the registry key has been specified.
			if (_regKeyName.Length == 0)
			{
				throw new System.InvalidOperationException("The registry key name is not set, unable to determine the key to save to.");
			}

			// Extract the name of the top level registry node and then the text without that key.
			string[] parsedKey = _regKeyName.Split('\\');
			// HKEY_CURRENT_USER\Software\X splits into the hive name and Software\X. Only the
			// current user and local machine hives are handled.
			string sKeyName = string.Join("\\", parsedKey, 1, parsedKey.Length - 1);
			switch (parsedKey[0])
			{
				case "HKEY_CURRENT_USER" :
					// Without create, the key is opened for writing and is null when missing; with
					// create, it is made when absent.
					return create ? Registry.CurrentUser.CreateSubKey(sKeyName) : Registry.CurrentUser.OpenSubKey(sKeyName, true);
				case "HKEY_LOCAL_MACHINE" :
					return create ? Registry.LocalMachine.CreateSubKey(sKeyName) : Registry.LocalMachine.OpenSubKey(sKeyName, true);
				default :
					throw new System.InvalidOperationException("Unable to determine how to open the specified registry key: " + _regKeyName);
			}
		}

		/// <summary>
		/// Write the application status properties to the registry at the specified save location.
		/// </summary>
		public void SaveStatus()
		{
			// Build the key for saving off the status information.
			using (RegistryKey saveKey = GetSaveKey(true))
			{
				// Iterate the status items and save off any items that are different than what was
				// originally retrieved.
				foreach (AppStatusItem statusItem in _items)
				{
					if (statusItem.IsDirty)
					{
						// Only changed items are written, as DWORD values. IsDirty is not reset
						// here, so a second save writes the same items again.
						saveKey.SetValue(statusItem.AppName, (int)statusItem.AppStatus);
					}
				}
			}
		}

		#endregion

		#endregion
	}
	#endregion

	#region SmartTagTokenProperties Class
	/// <summary>
	/// Stand-alone class that allows the dictionary object to be loaded and persisted independently of the smart tag risk level token object class.
	/// </summary>
	public class SmartTagTokenProperties : ISmartTagTokenProperties
	{
		#region member variables

		/// <summary>
		/// Loaded and saved collection of name/value pairs.
		/// </summary>
		private System.Collections.Specialized.NameValueCollection _properties = new System.Collections.Specialized.NameValueCollection();
		#endregion

		#region methods
		public SmartTagTokenProperties()
		{
		}

		/// <summary>
		/// Add an item to the collection.
		/// </summary>
		/// <param name="key">string, the name of the item to find.</param>
		/// <param name="theValue">string, the item to find.</param>
		public void Add(string key, string theValue)
		{
			// Adding to an existing key appends a value. get_Read then returns all values for that
			// key joined with commas, and the key is counted once.
			_properties.Add(key, theValue);
		}

		/// <summary>
		/// Return the number of items in the collection.
		/// </summary>
		public int Count
		{
			get 
			{ 
				return _properties.Count; 
			}
		}

		/// <summary>
		/// Get the item name at a specific index.
		/// </summary>
		/// <param name="Index">int, the index (0 based for the first item).</param>
		/// <returns>string, the key name.</returns>
		public string get_KeyFromIndex(int Index)
		{
			// Validate that the index is not out of range.
			if (Index < 0 || Index >= _properties.Count)
			{
				throw new ArgumentException("The requested index is outside of the bounds of the available list.");
			}
			return _properties.Keys[Index];
		}

		/// <summary>
		/// Retrieve an item based upon it's key name.
		/// </summary>
		/// <param name="Key">string, the item name.</param>
		/// <returns></returns>
		public string get_Read(string Key)
		{
			// Returns null for a key that was never added.
			return _properties[Key];
		}

		/// <summary>
		/// Retrieve an item based upon it's index.
		/// </summary>
		/// <param name="Index">int, the ndex into the collection.</param>
		/// <returns>string, the item.</returns>
		public string get_ValueFromIndex(int Index)
		{
			// Validate that the index is not out of range.
			if (Index < 0 || Index >= _properties.Count)
			{
				throw new ArgumentException("The requested index is outside of the bounds of the available list.");
			}
			return _properties[Index];
		}
		#endregion
	}
	#endregion
	#endregion

	#region FullTrusPermissions
	/// <summary>
	/// Results of a lookup for appropriate FullTrust permissions.
	/// </summary>
	public enum FullTrustPermissionsResults
	{
		/// <summary>
		/// Found the permissions that we need in the registry.
		/// </summary>
		Found = 0,

		/// <summary>
		/// Did not locate the permissions we need in the registry.
		/// </summary>
		NotFound = 1,

		/// <summary>
		/// Did not look for the permissions, most likely due to context of use and not having permission
		/// to look there.
		/// </summary>
		NotExamined = 2
	}
	#endregion
}
