using System;
using Microsoft.Win32;

namespace Microsoft.Samples.Office.DORTATOR.Settings
{
	/// <summary>
	/// Utility class to manage settings on the system.
	/// </summary>
	public class SystemSettings: MarshalByRefObject
	{
		#region member variables

		/// <summary>
		/// Registry path & subkey to sub-keys where recoginizers are installed.
		/// </summary>
		public static readonly string SMARTTAGREGISTRYPATH_RECOGNIZERS = @"Software\Microsoft\Office\Common\Smart Tag\Recognizers";
		
		/// <summary>
		/// Registry path & subkey to sub-keys where actions are installed.
		/// </summary>
		public static readonly string SMARTTAGREGISTRYPATH_ACTIONS = @"Software\Microsoft\Office\Common\Smart Tag\Actions";

		/// <summary>
		/// Registry path to the smart tag root key.
		/// </summary>
		public static readonly string SMARTTAGREGISTRYPATH_ROOT = @"Software\Microsoft\Office\Common\Smart Tag\";

		#endregion

		#region methods
		
		/// <summary>
		/// Basic constructor.
		/// </summary>
		public SystemSettings()
		{}

		#region Smart tag root registry key

		/// <summary>
		/// Read/write the smart tag update URL, users may need to access the 
		/// settings indirectly if they do not have permissions to write
		/// to this location.
		/// </summary>
		public string CheckForNewSmartTagsAt
		{
			get
			{
				RegistryKey rk = null;
				try
				{
					// A missing key or value reads as an empty string. A stored value that is not
					// a string makes the cast throw.
					rk = Registry.CurrentUser.OpenSubKey(SystemSettings.SMARTTAGREGISTRYPATH_ROOT, false);
					if (rk == null)
					{
						return String.Empty;
					}
					return (string)rk.GetValue("CheckForNewSmartTags", String.Empty);
				}
				finally
				{
					if (rk != null)
					{
						rk.Close();
					}
				}
			}
			set
			{
				// CreateSubKey opens the key for writing and creates the whole path if it does not
				// exist.
				RegistryKey rk = Registry.CurrentUser.CreateSubKey(SystemSettings.SMARTTAGREGISTRYPATH_ROOT);
				try
				{
					// An empty string removes the value instead of storing it, and null throws
					// here. Passing false keeps the delete silent when the value is absent.
					if (value.Length == 0)
					{
						rk.DeleteValue("CheckForNewSmartTags", false);
					}
					else
					{
						rk.SetValue("CheckForNewSmartTags", value);
					}
				}
				finally
				{
					if (rk != null)
					{
						rk.Close();
					}
				}
			}
		}

		/// <summary>
		/// Read/write the smart tag actions link.
		/// </summary>
		public string CheckForNewActionsAt
		{
			get
			{
				RegistryKey rk = null;
				try
				{
					// Reads the same root key as CheckForNewSmartTagsAt; only the value name
					// differs.
					rk = Registry.CurrentUser.OpenSubKey(SystemSettings.SMARTTAGREGISTRYPATH_ROOT, false);
					if (rk == null)
					{
						return String.Empty;
					}
					return (string)rk.GetValue("CheckForNewActions", String.Empty);
				}
				finally
				{
					if (rk != null)
					{
						rk.Close();
					}
				}
			}
			set
			{
				RegistryKey rk = Registry.CurrentUser.CreateSubKey(SystemSettings.SMARTTAGREGISTRYPATH_ROOT);
				try
				{
					if (value.Length == 0)
					{
						rk.DeleteValue("CheckForNewActions", false);
					}
					else
					{
						rk.SetValue("CheckForNewActions", value);
					}
				}
				finally
				{
					if (rk != null)
					{
						rk.Close();
					}
				}
			}
		}

		#endregion

		#region Microsoft Proofing tools

		/// <summary>
		/// Add or remove the proofing tools key containing smart tag colors.
		/// </summary>
		public int SmartTagUnderlineColor
		{
			get
			{
				// Any failure here, including a missing Proofing Tools key, returns the default
				// color instead of an exception.
				RegistryKey regKey = null;
				try
				{
					// Open the Proofing Tools REGISTRY KEY.
					regKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Shared Tools\Proofing Tools", false);

					// Retrieve underline color value; if not found or invalid, use default.
					return (int)regKey.GetValue("SmartTagUnderlineColor", 0xC600C6);
				}
				catch (System.Exception)
				{
					// Return the default color.
					return 0xC600C6;
				}
				finally
				{
					// Close the registry key.
					if (regKey != null)
					{
						regKey.Close();
					}
				}
			}
			set
			{
				// Create the subkey and store the underline color in the registry.
				RegistryKey regKey = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Shared Tools\Proofing Tools");
				// Stored as a DWORD. This setter has no way to remove the value.
				regKey.SetValue("SmartTagUnderlineColor", value);

				// Close the registry key.
				regKey.Close();
			}
		}

		#endregion

		#endregion
	}
}
