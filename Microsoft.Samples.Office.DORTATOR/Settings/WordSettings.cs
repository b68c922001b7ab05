using System;
using System.Runtime.InteropServices;

using Word = Microsoft.Office.Interop.Word;
using Microsoft.Win32;

namespace Microsoft.Samples.Office.DORTATOR.Settings
{
	/// <summary>
	/// Manages the smart tag settings of Word.
	/// </summary>
	public class WordSettings : SettingsBase
	{
		#region member variables
		/// <summary>
		/// Holds either a running Word instance or one started here. Release uses
		/// _loadedExistingInstance to decide whether to quit it.
		/// </summary>
		protected Microsoft.Office.Interop.Word.ApplicationClass _app = null;
		protected object _saveNoChanges = Word.WdSaveOptions.wdDoNotSaveChanges;
		protected object _saveChanges = Word.WdSaveOptions.wdSaveChanges;
		/// <summary>
		/// Cached by the first GetNormalTemplate call and closed without saving in Release.
		/// </summary>
		protected Microsoft.Office.Interop.Word.Document _normalTemplate = null;
		#endregion

		#region methods

		/// <summary>
		/// Basic constructor, WinWord is the process name.
		/// </summary>
		public WordSettings():base("WinWord", "Word")
		{
		}

		#region registry settings interface

		/// <summary>
		/// Determine if the registry key entered has an entry that is non-zero.  The
		/// assumption is that the value will be a DWORD entry that is either 1 or 0.  Not
		/// having the registry value is the same as 0.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="checkVal"></param>
		/// <returns></returns>
		protected bool IsHKEYCUValueEnabled(string key, string checkVal)
		{
			// Opened read-only. A missing key reads as disabled.
			using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(key))
			{
				if (rk == null)
				{
					return false;
				}

				// If the value exists and is non-zero then return true, otherwise false.
				int currentVal = (int)rk.GetValue(checkVal, 0);
				// Any non-zero value counts as enabled. A value that is not an integer makes the
				// cast throw.
				if (currentVal != 0)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Save the value entered at the specified key & check value.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="checkVal"></param>
		/// <param name="theVal"></param>
		protected void SetHkeyCUValue(string key, string checkVal, int theVal)
		{
			// Open the key for writing, creating it if Word has not yet.
			using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(key))
			{
				rk.SetValue(checkVal, theVal);
			}
		}

		/// <summary>
		/// State of the NoSmartTagActions registry setting from the Word 2003 options dialog.
		/// </summary>
		public bool ActionCheckboxEnabled
		{
			get
			{
				return (IsHKEYCUValueEnabled(@"Software\Microsoft\Office\11.0\Word\Options", "NoSmartTagActions"));
			}
			set
			{
				// True writes 1 to NoSmartTagActions and false writes 0. The key is created if it
				// is absent.
				if (value)
				{
					SetHkeyCUValue(@"Software\Microsoft\Office\11.0\Word\Options", "NoSmartTagActions", 1);
				}
				else
				{
					SetHkeyCUValue(@"Software\Microsoft\Office\11.0\Word\Options", "NoSmartTagActions", 0);
				}
			}
		}

		/// <summary>
		/// State of the NoSmartTagRecognition registry setting from the Word 2003 options dialog.
		/// </summary>
		public bool RecognizerCheckboxEnabled
		{
			get
			{
				return (IsHKEYCUValueEnabled(@"Software\Microsoft\Office\11.0\Word\Options", "NoSmartTagRecognition"));
			}
			set
			{
				if (value)
				{
					SetHkeyCUValue(@"Software\Microsoft\Office\11.0\Word\Options", "NoSmartTagRecognition", 1);
				}
				else
				{
					SetHkeyCUValue(@"Software\Microsoft\Office\11.0\Word\Options", "NoSmartTagRecognition", 0);
				}
			}
		}
		#endregion

		#region Word 2003 Options Dialog settings

		/// <summary>
		/// Get/Set the usage of smart tags in Word.  Smart Tags can always be reactivated.
		/// </summary>
		public bool LabelTextWithSmartTags
		{
			get
			{
				EnsureLoaded();
				return _app.Options.LabelSmartTags;
			}
			set
			{
				EnsureLoaded();
				_app.Options.LabelSmartTags = value;
			}
		}		

		/// <summary>
		/// Set/get whether smart tag action buttons are shown.
		/// </summary>
		public bool ShowSmartTagActionButtons
		{
			get
			{
				EnsureLoaded();
				return _app.Options.DisplaySmartTagButtons;
			}
			set
			{
				EnsureLoaded();
				_app.Options.DisplaySmartTagButtons = value;
			}
		}

		#endregion

		#region Office Settings

		/// <summary>
		/// Get/Set the usage of smart tags in OutLook mail messages.
		/// </summary>
		public bool EmailOptionsEmbedSmartTags
		{
			get
			{
				EnsureLoaded();
				return _app.EmailOptions.EmbedSmartTag;
			}
			set
			{
				EnsureLoaded();
				_app.EmailOptions.EmbedSmartTag = value;
			}
		}

		/// <summary>
		/// Get/Set the filtering of HTML in e-mail messages before sending.
		/// </summary>
		public bool EmailOptionsFilterHTMLBeforeSending
		{
			get
			{
				EnsureLoaded();
				// Only low fidelity reads as true. Writing false sets high fidelity, so a medium
				// setting is not kept after a round trip.
				if (_app.EmailOptions.HTMLFidelity == Word.WdEmailHTMLFidelity.wdEmailHTMLFidelityLow)
				{
					return true;
				}
				return false;
			}
			set
			{
				EnsureLoaded();
				if (value)
				{
					_app.EmailOptions.HTMLFidelity = Word.WdEmailHTMLFidelity.wdEmailHTMLFidelityLow;
				}
				else
				{
					_app.EmailOptions.HTMLFidelity = Word.WdEmailHTMLFidelity.wdEmailHTMLFidelityHigh;
				}
			}
		}

		public bool IsLoaded
		{
			get
			{
				return _isLoaded;
			}
		}

		public bool ExistingLoaded
		{
			get
			{
				return _loadedExistingInstance;
			}
		}

		#endregion

		#endregion

		#region Template operations - Embed & XML check boxes

		/// <summary>
		/// Get/Set the Embed Smart Tags checkbox in Tools -> AutoCorrect -> Smart Tags & held in the normal template.
		/// </summary>
		public bool EmbedSmartTags
		{
			get
			{
				Word.Document doc = GetNormalTemplate();
				return doc.EmbedSmartTags;
			}
			set
			{
				// Saved at once, because Release closes the template without saving changes.
				Word.Document doc = GetNormalTemplate();
				doc.EmbedSmartTags = value;
				doc.Save();
			}
		}

		/// <summary>
		/// Set/Get the Save Data as XML checkbox in Tools -> AutoCorrect -> Smart Tags & held in the normal template.
		/// </summary>
		public bool SmartTagsAsXMLProperties
		{
			get
			{
				Word.Document doc = GetNormalTemplate();
				return doc.SmartTagsAsXMLProps;
			}
			set
			{
				Word.Document doc = GetNormalTemplate();
				doc.SmartTagsAsXMLProps = value;
				doc.Save();
			}
		}
		#endregion

		#region Support methods
		
		/// <summary>
		/// Open the normal.dot datafile (the default template) and return a handle to the document.  Clears the MRU list also.
		/// </summary>
		/// <returns></returns>
		protected Word.Document GetNormalTemplate()
		{
			// The first call opens the template as a document and deletes Recent Files entry 1,
			// which relies on the open having just added that entry. Later calls return the cached
			// document.
			EnsureLoaded();

			// If the template is loaded then we'll assume that it was opened correctly and return it.
			if (_normalTemplate != null)
			{
				return _normalTemplate;
			}

			// Open the template, hold it's name so we can close it later, and then reference it directly.
			Microsoft.Office.Interop.Word.Document returnVal = _app.NormalTemplate.OpenAsDocument();

			// Opening the template adds an MRU entry - we'll hold the MRU entry and remove it manually.
			_app.RecentFiles[1].Delete();

			_normalTemplate = returnVal;
			return _normalTemplate;
		}

		#endregion

		#region overrides
		protected override void GetApplicationInstance()
		{
			// Try to retrieve an active reference, word 11 is the VERSION number.
			try
			{
				// The versioned ProgID binds only to a running instance of that version. Otherwise
				// a new instance is started.
				_app = (Microsoft.Office.Interop.Word.ApplicationClass)System.Runtime.InteropServices.Marshal.GetActiveObject("Word.Application.11");
				_loadedExistingInstance = true;
				_isLoaded = true;
				// Screen updating is turned off only on a running instance. Release turns it back
				// on before anything is closed or released.
				_app.ScreenUpdating = false;
			}
			catch (System.Exception)
			{
				// Try to open a new reference.
				try
				{
					_app = new Microsoft.Office.Interop.Word.ApplicationClass();
					_isLoaded = true;
				}
				catch (System.Exception objError)
				{
					_objectLoadError = "Error loading Word instance: " + objError.Message;
				}
			}
		}

		public override void Release(bool waitForProcessToQuit)
		{
			if (_app == null)
			{
				return;
			}

			// Runs before the template is closed and before _app is released, while the reference
			// is still usable.
			_app.ScreenUpdating = true;
			try
			{
				// Remove the template document that we opened to hold embed smart tags & xml properties.
				if (_normalTemplate != null)
				{
					((Word._Document)_normalTemplate).Close(ref _saveNoChanges, ref _nothing, ref _nothing);
					// Closed with do-not-save, so unsaved template edits are dropped. The setters
					// save their changes themselves.
					NAR(_normalTemplate);
					_normalTemplate = null;
				}

				// Release the application object.
				if (!_loadedExistingInstance)
				{
					((Word._Application)_app.Application).Quit(ref _saveNoChanges, ref _nothing, ref _nothing);
					// Only an instance started by this object is quit. A running instance the user
					// owns is just released.
					NAR(_app);
					_app = null;
					if (waitForProcessToQuit)
					{
						WaitForProcessToQuit();
					}
				}
				else
				{
					NAR(_app);
				}
			}
			finally
			{
				_app = null;
			}
		}

		#endregion
	}
}
