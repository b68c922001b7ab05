using System;
using System.Collections;
using Microsoft.Win32;

namespace Microsoft.Samples.Office.DORTATOR.SmartDocuments
{
	#region SmartDocSolutionDefinition
	/// <summary>
	/// Class that encapsulates all of the data we need about a solution.
	/// </summary>
	public sealed class SmartDocSolution
	{
		#region Member variables
		private string _solutionName = String.Empty;
		private string _solutionDataPath = String.Empty;
		private string _targetApplication = String.Empty;
		#endregion
		
		/// <summary>
		/// Private method so that we force the object to be constructed correctly.
		/// </summary>
		private SmartDocSolution()
		{
		}

		/// <summary>
		/// Constructor for initializing the SmartDocSolution type.
		/// </summary>
		/// <param name="name">string, the key name of the solution as stored in the registry.</param>
		/// <param name="dataPath">string, the path on disk to where the data files are located.</param>
		/// <param name="targetApplication">string, the registry definition of the applications that the solution should be 
		/// available from, it is one entry per line in the raw definition.</param>
		public SmartDocSolution(string name, string dataPath, string targetApplication)
		{
			// Values are stored as given. targetApplication arrives already joined into one
			// string.
			_solutionName = name;
			_solutionDataPath = dataPath;
			_targetApplication = targetApplication;
		}

		#region Solution properties

		/// <summary>
		/// GET: THe solution name.
		/// </summary>
		public string Name
		{
			get
			{
				return _solutionName;
			}
		}

		/// <summary>
		/// GET: The declared target applications as defined in the solutions section of the schema library
		/// in the registry.
		/// </summary>
		public string TargetApplications
		{
			get
			{
				return _targetApplication;
			}
		}

		/// <summary>
		/// GET: The declared data path where the solution data files are held.
		/// </summary>
		public string DataPath
		{
			get
			{
				return _solutionDataPath;
			}
		}
		#endregion
	}
	#endregion
	#region SmartDocumentSolutions Class
	/// <summary>
	/// Builds all of the available smart document solutions from the registry so that we can manage them all correctly.
	/// </summary>
	public sealed class SmartDocumentSolutions
	{
		/// <summary>
		/// Keyed by solution name and filled on the first access to Solutions.
		/// </summary>
		private static Hashtable _items = null;
		private static string _loadingError = string.Empty;

		#region singleton construction
		/// <summary>
		/// Private constructor to prevent multiple classes from being used.
		/// </summary>
		private SmartDocumentSolutions()
		{
		}

		public static Hashtable Solutions
		{
			get
			{
				// If the build fails, _items is null again, so this call returns null and the next
				// access retries the whole build. Check LoadingError when the result is null.
				if (_items == null)
				{
					// Create the collection and then build the items.
					_items = new Hashtable();
					Build();
				}

				return _items;
			}
		}

		public static string LoadingError
		{
			get
			{
				return _loadingError;
			}
		}
		#endregion
		
		/// <summary>
		/// Simple private helper used to fill the collection Items.
		/// </summary>
		private static void Build()
		{
			// Examine each value in the HKLM then HKCU branches and resolve schemas and solutions prior to processing.
			const string SchemaLibraryPath = @"Software\Microsoft\Schema Library";
			try
			{
				// HKLM is walked before HKCU, so when both define a solution with the same name,
				// the per-user entry replaces the machine entry.
				using (RegistryKey schemaLibraryKey = Registry.LocalMachine.OpenSubKey(SchemaLibraryPath, false))
				{
					WalkSchemas(schemaLibraryKey);
				}
				using (RegistryKey userSchemaLibraryKey = Registry.CurrentUser.OpenSubKey(SchemaLibraryPath, false))
				{
					WalkSchemas(userSchemaLibraryKey);
				}
			}
			catch (System.Exception problem)
			{
				// Hold any loading error so that a host application is able to check the results.
				_loadingError = problem.Message;
				// A partly filled collection is thrown away rather than returned.
				_items = null;
			}
		}

		/// <summary>
		/// Iterate each value under the key passed in looking for solutions to add to the collection.
		/// </summary>
		/// <param name="schemaLibraryKey"></param>
		private static void WalkSchemas(RegistryKey schemaLibraryKey)
		{
			// Verify that we have a reference to the schema library.
			if (schemaLibraryKey == null)
			{
				return;
			}

			// Each subkey is a schema. A subkey that fails to open gives null, which
			// EnumerateSolutions skips.
			string[] schemas = schemaLibraryKey.GetSubKeyNames();
			RegistryKey schemaKey;
			foreach (string schema in schemas)
			{
				schemaKey = schemaLibraryKey.OpenSubKey(schema, false);
				try
				{
					EnumerateSolutions(schemaKey);
				}
				finally
				{
					if (schemaKey != null)
					{
						schemaKey.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Iterate the values for a specified schema key to locate registered solutions.
		/// </summary>
		/// <param name="schemaKey"></param>
		private static void EnumerateSolutions(RegistryKey schemaKey)
		{
			// Verify that we have a reference to the schema key.
			if (schemaKey == null)
			{
				return;
			}

			// The schema solutions are held under a version 0 of the 'schema' key - verify that this key exists
			// and will hold the solutions definitions.
			using (RegistryKey solutionsKey = schemaKey.OpenSubKey(@"0\Solutions", false))
			{
				// Solutions are read from schema\0\Solutions\key\0\name. Only that last key holds
				// targetApplications and AppDataRoot.
				if (solutionsKey != null)
				{
					string[] solutionKeys = solutionsKey.GetSubKeyNames();
					RegistryKey solutionKey;
					string[] solutionNames;
					foreach (string key in solutionKeys)
					{
						solutionKey = solutionsKey.OpenSubKey(key + "\\0", false);
						try
						{
							if (solutionKey != null)
							{
								solutionNames = solutionKey.GetSubKeyNames();
								foreach (string solutionName in solutionNames)
								{
									AddSolutionDetailToHashtable(solutionKey, solutionName);
								}
							}
						}
						finally
						{
							if (solutionKey != null)
							{
								solutionKey.Dispose();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Locate the complete definition of the solution and add it to the collection.
		/// </summary>
		/// <param name="solutionsKey">RegistryKey reference to the location holding the solution</param>
		/// <param name="solutionName">string the name of the solution in the registry.</param>
		private static void AddSolutionDetailToHashtable(RegistryKey solutionsKey, string solutionName)
		{
			string targetApps = String.Empty;

			// Verify that we have a reference to the solutions key.
			if (solutionsKey == null)
			{
				return;
			}

			using (RegistryKey activeSolutionKey = solutionsKey.OpenSubKey(solutionName))
			{
				// Verify that we loaded the key successfully.
				if (activeSolutionKey == null)
				{
					return;
				}

				// Extract all of the needed data for processing.
				string[] allTargetApps = (string[])(activeSolutionKey.GetValue("targetApplications"));
				// targetApplications is read as a multi-string, and its entries are joined with ";
				// ", so {"A","B"} becomes "A; B". A missing value leaves an empty string. A value
				// of another type makes the cast throw, which aborts the whole build.
				if (allTargetApps != null)
				{
					targetApps = String.Join("; ", allTargetApps);
				}
				// A missing AppDataRoot gives an empty data path.
				string dataPath = (string)(activeSolutionKey.GetValue("AppDataRoot", string.Empty));

				// Create a new definition and add it to the collection.
				SmartDocSolution solutionDetail = new SmartDocSolution(solutionName, dataPath, targetApps);
				// Assigning through the indexer replaces an existing entry, so a duplicate name
				// never throws and the last one read wins.
				_items[solutionName] = solutionDetail;
			}
		}
	}
	#endregion
}
