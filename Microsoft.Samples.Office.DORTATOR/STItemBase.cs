using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.Win32;
using Microsoft.Samples.Office.DORTATOR.Exceptions;
using Microsoft.Samples.Office.DORTATOR.IBF;
using Microsoft.Samples.Office.DORTATOR.SmartDocuments;

namespace Microsoft.Samples.Office.DORTATOR
{
	/// <summary>
	/// Loads the library that a smart tag registry key names into the item.
	/// </summary>
	public delegate void LoadObjectCallback(RegistryKey key);

	/// <summary>
	/// Base of every smart tag recognizer and action library: it loads the object that
	/// the library's registry key names (managed, COM, Information Bridge or none) and
	/// keeps what went wrong for the audit messages.
	/// </summary>
	public abstract class STItemBase : MarshalByRefObject, IComparable
	{
		#region member variables
		/// <summary>
		/// A GUID in braces: 8-4-4-4-12 hex digits, any letter case.
		/// </summary>
		private static readonly Regex ClsidForm = new Regex(@"^\{[0-9a-f]{8}(-[0-9a-f]{4}){3}-[0-9a-f]{12}\}$", RegexOptions.IgnoreCase);
		/// <summary>
		/// Dotted names such as Word.Application.11. The first character is a letter or underscore,
		/// and at least one dot is required.
		/// </summary>
		private static readonly Regex ProgIDForm = new Regex(@"^[a-z_]\w*(\.\w+)+$", RegexOptions.IgnoreCase);

		protected LoadObjectCallback LoadObject = null;
		protected object _loadedObject = null;
		protected string _objectIdentifier = string.Empty;
		protected string _loadError = string.Empty;
		protected string _assemblyFileName = string.Empty;
		/// <summary>
		/// Application name and locale handed to every recognizer call; change them with AppName
		/// and Locale.
		/// </summary>
		protected string _applicationName = "Word.Application.11";
		protected int _localeID = 1033;
		protected StringCollection _auditMessages = new StringCollection();
		/// <summary>
		/// Loading messages are listed before the other audit messages.
		/// </summary>
		protected StringCollection _loadingAuditMessages = new StringCollection();
		protected DataSet _generatedDataSet = null;
		protected SmartDocSolution _associatedSmartDocSolution = null;
		private bool _inCurrentUserKey = false;
		private bool _inLocalMachineKey = false;
		#endregion

		protected STItemBase()
		{
		}

		#region properties
		public bool IsLoaded
		{
			get { return _loadedObject != null; }
		}

		public bool InCurrentUserKey
		{
			get { return _inCurrentUserKey; }
			set { _inCurrentUserKey = value; }
		}

		public bool InLocalMachineKey
		{
			get { return _inLocalMachineKey; }
			set { _inLocalMachineKey = value; }
		}

		public string AppName
		{
			get { return _applicationName; }
			set { _applicationName = value; }
		}

		public int Locale
		{
			get { return _localeID; }
			set { _localeID = value; }
		}

		public virtual string Name
		{
			get { return _objectIdentifier; }
		}

		public virtual string FileName
		{
			get { return _assemblyFileName; }
		}

		public abstract string LibraryType
		{
			get;
		}

		/// <summary>
		/// The properties, details and audit messages of the library.
		/// </summary>
		public abstract DataSet Data
		{
			get;
		}
		#endregion

		#region methods
		/// <summary>
		/// The name that tells two registrations of the same library apart from others.
		/// </summary>
		public abstract string GetLibraryName();

		public void AddLoadingMessage(string message)
		{
			_loadingAuditMessages.Add(message);
		}

		/// <summary>
		/// Items are ordered by the name they show.
		/// </summary>
		public int CompareTo(object obj)
		{
			// Compares ToString, so items that did not load sort by registry identifier. obj must
			// not be null.
			return string.Compare(ToString(), obj.ToString());
		}

		/// <summary>
		/// The exception carries _loadError, which stays empty when no load was attempted.
		/// </summary>
		protected void EnsureLoaded()
		{
			if (!IsLoaded)
				throw new NotLoadedException(_loadError);
		}

		protected StringCollection CombineStringCollections(StringCollection first, StringCollection second)
		{
			StringCollection combined = new StringCollection();
			foreach (string message in first)
				combined.Add(message);
			foreach (string message in second)
				combined.Add(message);
			return combined;
		}

		/// <summary>
		/// Adds the load error, when there is one, then each message to a Name/Value table.
		/// </summary>
		protected void AddAuditMessagesToDataTable(DataTable dt, StringCollection messages)
		{
			if (_loadError.Length > 0)
				dt.Rows.Add(new object[] {"Load error", _loadError});
			foreach (string message in messages)
				dt.Rows.Add(new object[] {"Audit message", message});
		}

		/// <summary>
		/// True when the item did not load and its identifier looks like a ProgID rather than a CLSID.
		/// </summary>
		protected bool MayBeComLibraryRegisteredWithProgID()
		{
			// An identifier in CLSID form never counts, and neither does a loaded item.
			return !IsLoaded && !ClsidForm.IsMatch(_objectIdentifier) && ProgIDForm.IsMatch(_objectIdentifier);
		}
		#endregion

		#region registry
		protected string GetNameFromFullRegistryPath(RegistryKey key)
		{
			// The last part of the key path: ...\Recognizers\Foo.Bar gives Foo.Bar.
			return key.Name.Substring(key.Name.LastIndexOf('\\') + 1);
		}

		protected bool IsManagedRegistry(RegistryKey key)
		{
			object managed = key.GetValue("Managed");
			// Managed must be a DWORD other than zero. A string value "1" does not count.
			return managed is int && (int)managed != 0;
		}

		/// <summary>
		/// A COM library is named by a CLSID, or by a ProgID registered under HKEY_CLASSES_ROOT.
		/// </summary>
		protected bool IsComRegistry(RegistryKey key)
		{
			// A Managed flag wins, even when the key name is a CLSID.
			if (IsManagedRegistry(key))
				return false;

			string id = GetNameFromFullRegistryPath(key);
			return ClsidForm.IsMatch(id) || GetClsidOfProgID(id) != null;
		}

		/// <summary>
		/// An Information Bridge library is named by a CLSID whose server has an entry point for it in its configuration file.
		/// </summary>
		protected bool IsIBFRegistry(RegistryKey key)
		{
			return GetIBFEntryPoint(GetNameFromFullRegistryPath(key)) != null;
		}

		/// <summary>
		/// The file of the COM server of a CLSID or ProgID: in-process first, else local, else empty.
		/// </summary>
		protected string GetCOMFilePath(string id)
		{
			string clsid = ClsidForm.IsMatch(id) ? id : GetClsidOfProgID(id);
			if (clsid == null)
				return string.Empty;

			string path = GetCOMServerPath(clsid, "InprocServer32");
			if (path.Length == 0)
				path = GetCOMServerPath(clsid, "LocalServer32");
			return path;
		}

		/// <summary>
		/// The CLSID that a ProgID registered under HKEY_CLASSES_ROOT names, else null.
		/// </summary>
		private static string GetClsidOfProgID(string progID)
		{
			using (RegistryKey progIDKey = Registry.ClassesRoot.OpenSubKey(progID + @"\CLSID"))
			{
				// The default value of the ProgID's CLSID subkey. A present key with no default
				// gives an empty string, not null, which IsComRegistry still accepts.
				return progIDKey == null ? null : (string)progIDKey.GetValue(string.Empty, string.Empty);
			}
		}

		private static string GetCOMServerPath(string clsid, string serverKind)
		{
			using (RegistryKey serverKey = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + clsid + "\\" + serverKind))
			{
				return serverKey == null ? string.Empty : (string)serverKey.GetValue(string.Empty, string.Empty);
			}
		}

		private static IBFEntryPoint GetIBFEntryPoint(string clsid)
		{
			if (!ClsidForm.IsMatch(clsid))
				return null;

			// The configuration file sits beside the in-process server, named the server path plus
			// ".config".
			string configFile = GetCOMServerPath(clsid, "InprocServer32") + ".config";
			if (!File.Exists(configFile))
				return null;

			XmlDocument config = new XmlDocument();
			try
			{
				config.Load(configFile);
			}
			catch (XmlException)
			{
				return null;
			}
			return new IBFEntryPoints(config)[clsid];
		}
		#endregion

		#region loading
		protected void LoadManagedObject(RegistryKey key)
		{
			// Must be set before the delegate runs, since the delegate reads it.
			_assemblyFileName = (string)key.GetValue("Filename", string.Empty);
			LoadObjectOfType(key, "managed library", delegate
			{
				// Registry names are case-insensitive, and Mono gives them back lower-cased.
				return Assembly.LoadFrom(_assemblyFileName).GetType(_objectIdentifier, true, true);
			});
		}

		protected void LoadCOMObject(RegistryKey key)
		{
			LoadObjectOfType(key, "COM object", delegate
			{
				// The key name is either a CLSID or a ProgID, and each form needs its own lookup.
				if (ClsidForm.IsMatch(_objectIdentifier))
					return Type.GetTypeFromCLSID(new Guid(_objectIdentifier), true);
				return Type.GetTypeFromProgID(_objectIdentifier, true);
			});
		}

		protected void LoadIBFObject(RegistryKey key)
		{
			LoadObjectOfType(key, "Information Bridge library", delegate
			{
				// Called only for keys that IsIBFRegistry accepted. Otherwise entryPoint is null
				// and the failure ends as a load error.
				IBFEntryPoint entryPoint = GetIBFEntryPoint(_objectIdentifier);
				_assemblyFileName = Path.Combine(entryPoint.Location, entryPoint.Asssembly);
				return Assembly.LoadFrom(_assemblyFileName).GetType(entryPoint.Type, true);
			});
		}

		/// <summary>
		/// Creates the type that findType gives for the library the key names; a failure is kept in _loadError.
		/// </summary>
		private void LoadObjectOfType(RegistryKey key, string libraryKind, Func<Type> findType)
		{
			_objectIdentifier = GetNameFromFullRegistryPath(key);
			try
			{
				// findType runs inside the try, so a missing file or type and a failing
				// constructor all end in _loadError instead of being thrown.
				_loadedObject = Activator.CreateInstance(findType());
			}
			catch (Exception e)
			{
				_loadError = "Unable to load the " + libraryKind + ": " + e.Message;
			}
			// Runs whether or not loading worked, so an item that failed to load still shows its
			// solution.
			FindSmartDocSolution();
		}

		protected void LoadEmptyObject(RegistryKey key)
		{
			// No object and no _loadError: the item stays unloaded and its error is empty.
			_objectIdentifier = GetNameFromFullRegistryPath(key);
		}

		/// <summary>
		/// Finds the smart document solution registered under the same name as the item.
		/// </summary>
		private void FindSmartDocSolution()
		{
			// Solutions are keyed by the same identifier as the registry key name.
			Hashtable solutions = SmartDocumentSolutions.Solutions;
			if (solutions != null)
				_associatedSmartDocSolution = solutions[_objectIdentifier] as SmartDocSolution;
		}
		#endregion
	}
}
