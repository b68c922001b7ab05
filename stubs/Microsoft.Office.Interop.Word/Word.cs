// Stand-in for Word 2003 and its primary interop assembly (Microsoft.Office.Interop.Word),
// which this machine lacks. It holds only what WordSettings uses. Like Word, it keeps each
// value where a new instance reads it back: under HKEY_CURRENT_USER\Software\Microsoft\Office\11.0\Word,
// in a key named for the object and a value named for the property.
using System.Collections;
using Microsoft.Win32;

namespace Microsoft.Office.Interop.Word
{
	public enum WdSaveOptions
	{
		/// <summary>
		/// Word numbers wdSaveChanges as -1 and also has wdPromptToSaveChanges; this stub gives it
		/// the value 1 and leaves the prompt value out.
		/// </summary>
		wdDoNotSaveChanges,
		wdSaveChanges
	}

	public enum WdEmailHTMLFidelity
	{
		/// <summary>
		/// Word's enum runs Low 1, Medium 2, High 3, while this stub holds only Low and High, as 0
		/// and 1.
		/// </summary>
		wdEmailHTMLFidelityLow,
		wdEmailHTMLFidelityHigh
	}

	/// <summary>
	/// Reads and writes the values of Word's objects in the registry.
	/// </summary>
	internal sealed class StoredValues
	{
		internal const string WordKey = @"Software\Microsoft\Office\11.0\Word";

		private StoredValues()
		{
		}

		internal static bool Read(string objectName, string propertyName, bool defaultValue)
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(WordKey + "\\" + objectName))
			{
				return key == null ? defaultValue : (int)key.GetValue(propertyName, defaultValue ? 1 : 0) != 0;
			}
		}

		internal static void Write(string objectName, string propertyName, bool value)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(WordKey + "\\" + objectName))
			{
				key.SetValue(propertyName, value ? 1 : 0);
			}
		}
	}

	public class Options
	{
		public bool LabelSmartTags
		{
			get { return StoredValues.Read("Options", "LabelSmartTags", true); }
			set { StoredValues.Write("Options", "LabelSmartTags", value); }
		}

		public bool DisplaySmartTagButtons
		{
			get { return StoredValues.Read("Options", "DisplaySmartTagButtons", true); }
			set { StoredValues.Write("Options", "DisplaySmartTagButtons", value); }
		}
	}

	public class EmailOptions
	{
		public bool EmbedSmartTag
		{
			get { return StoredValues.Read("EmailOptions", "EmbedSmartTag", true); }
			set { StoredValues.Write("EmailOptions", "EmbedSmartTag", value); }
		}

		public WdEmailHTMLFidelity HTMLFidelity
		{
			get
			{
				if (StoredValues.Read("EmailOptions", "HTMLFidelityLow", false))
					return WdEmailHTMLFidelity.wdEmailHTMLFidelityLow;
				return WdEmailHTMLFidelity.wdEmailHTMLFidelityHigh;
			}
			set { StoredValues.Write("EmailOptions", "HTMLFidelityLow", value == WdEmailHTMLFidelity.wdEmailHTMLFidelityLow); }
		}
	}

	public interface _Document
	{
		bool EmbedSmartTags { get; set; }
		bool SmartTagsAsXMLProps { get; set; }
		void Save();
		void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
	}

	public interface Document : _Document
	{
	}

	/// <summary>
	/// The normal template opened as a document: its two smart tag values are kept by Save.
	/// </summary>
	internal class TemplateDocument : Document
	{
		private bool _embedSmartTags = StoredValues.Read("NormalTemplate", "EmbedSmartTags", true);
		private bool _smartTagsAsXMLProps = StoredValues.Read("NormalTemplate", "SmartTagsAsXMLProps", false);

		public bool EmbedSmartTags
		{
			get { return _embedSmartTags; }
			set { _embedSmartTags = value; }
		}

		public bool SmartTagsAsXMLProps
		{
			get { return _smartTagsAsXMLProps; }
			set { _smartTagsAsXMLProps = value; }
		}

		public void Save()
		{
			StoredValues.Write("NormalTemplate", "EmbedSmartTags", _embedSmartTags);
			StoredValues.Write("NormalTemplate", "SmartTagsAsXMLProps", _smartTagsAsXMLProps);
		}

		public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
		{
			// In this stub only a boxed wdSaveChanges saves, so any other value, including the
			// plain int -1 that Word would accept, closes without saving.
			if (SaveChanges is WdSaveOptions && (WdSaveOptions)SaveChanges == WdSaveOptions.wdSaveChanges)
				Save();
		}
	}

	public class Template
	{
		private RecentFiles _recentFiles;

		internal Template(RecentFiles recentFiles)
		{
			_recentFiles = recentFiles;
		}

		public Document OpenAsDocument()
		{
			_recentFiles.Open("Normal.dot");
			return new TemplateDocument();
		}
	}

	public class RecentFile
	{
		private RecentFiles _recentFiles;
		private string _name;

		internal RecentFile(RecentFiles recentFiles, string name)
		{
			_recentFiles = recentFiles;
			_name = name;
		}

		public string Name
		{
			get { return _name; }
		}

		public void Delete()
		{
			_recentFiles.Remove(this);
		}
	}

	/// <summary>
	/// The most recently opened files, newest first; items count from one.
	/// </summary>
	public class RecentFiles
	{
		private ArrayList _files = new ArrayList();

		public RecentFile this[int index]
		{
			get { return (RecentFile)_files[index - 1]; }
		}

		internal void Open(string name)
		{
			_files.Insert(0, new RecentFile(this, name));
		}

		internal void Remove(RecentFile file)
		{
			_files.Remove(file);
		}
	}

	public interface _Application
	{
		void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
	}

	public class ApplicationClass : _Application
	{
		private Options _options = new Options();
		private EmailOptions _emailOptions = new EmailOptions();
		private RecentFiles _recentFiles = new RecentFiles();
		private Template _normalTemplate;
		private bool _screenUpdating = true;

		/// <summary>
		/// Starts Word, which creates its Options key as an installed Word has it.
		/// </summary>
		public ApplicationClass()
		{
			Registry.CurrentUser.CreateSubKey(StoredValues.WordKey + @"\Options").Close();
			_normalTemplate = new Template(_recentFiles);
		}

		public _Application Application
		{
			get { return this; }
		}

		public Options Options
		{
			get { return _options; }
		}

		public EmailOptions EmailOptions
		{
			get { return _emailOptions; }
		}

		public Template NormalTemplate
		{
			get { return _normalTemplate; }
		}

		public RecentFiles RecentFiles
		{
			get { return _recentFiles; }
		}

		public bool ScreenUpdating
		{
			get { return _screenUpdating; }
			set { _screenUpdating = value; }
		}

		/// <summary>
		/// This does nothing in this stub, whereas Word would end its process and act on
		/// SaveChanges for its open documents.
		/// </summary>
		public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
		{
		}
	}
}
