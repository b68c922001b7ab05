/*
 * Wraps one registered smart tag recognizer object and reports on it. The loaded object is probed
 * for ISmartTagRecognizer and ISmartTagRecognizer2. Getters such as Name, ProgID and SmartTagCount
 * read that object and record any blank value or thrown exception as an audit message instead of
 * throwing. CreateDataset turns those readings, plus a check against the assigned action
 * collection, into a cached two-table DataSet. Recognize and Recognize2 run text through the
 * object and collect committed tags on a SmartTagRecognizerSite; Recognize2 also builds a token
 * list and may register the OZSmartTagToken library first.
 */
using System;
using Microsoft.Office.Interop.SmartTag;
using OZSmartTagToken;

using System.Collections.Specialized;

using System.Text.RegularExpressions;
using System.Data;
using System.Collections;
using Microsoft.Samples.Office.DORTATOR.Exceptions;

namespace Microsoft.Samples.Office.DORTATOR.Recognizers
{

	public abstract class Recognizer : STItemBase
	{
		/// <summary>
		/// Subclasses act as prototypes: return a new loaded instance when the key's format is
		/// theirs, or null to decline it.
		/// </summary>
		public abstract Recognizer CanHandle(Microsoft.Win32.RegistryKey recognizerKey);

		/// <summary>
		/// Action collection used to check each smart tag name for a matching action. While it is
		/// null, that check is skipped.
		/// </summary>
		protected STItemCollection _actions = null;
		
		public STItemCollection Actions
		{
			set 
			{
				_actions = value;
			}
		}

		/// <summary>
		/// True when the loaded object can be cast to ISmartTagRecognizer2. EnsureLoaded is called
		/// before the cast.
		/// </summary>
		public bool SupportsISmartTagRecognizer2
		{
			get
			{
				//ISmartTagRecognizer2
				EnsureLoaded();
				ISmartTagRecognizer2 loaded = _loadedObject as ISmartTagRecognizer2;
				if (loaded==null)
					return false;
				else
					return true;
			}
		}

		/// <summary>
		/// Built on first read and then cached, so audit messages added after that read do not
		/// appear in later results.
		/// </summary>
		public override DataSet Data {
			get 
			{
				return CreateDataset();
			}
		}	
		
		public override String ToString()
		{
			if (this.IsLoaded)
				return Name;
			else
				return this._objectIdentifier;
		}

		/// <summary>
		/// Unlike SupportsISmartTagRecognizer2, this does not call EnsureLoaded, and it is false
		/// for an unloaded object.
		/// </summary>
		protected bool ISmartTagRecognizerImplemented
		{
			get
			{
				if (IsLoaded)
				{
					ISmartTagRecognizer impl = _loadedObject as ISmartTagRecognizer;
					if(impl!=null)				
						return true;
				}
				return false;
			}
		}
		
		#region DataSet Generation
		/// <summary>
		/// Row order fixes display order. Name, ProgID, SmartTagCount and CheckForMatchingActions
		/// append audit messages as they run, so the messages are gathered only after all of them.
		/// </summary>
		protected virtual DataSet CreateDataset()
		{			
			
			if (_generatedDataSet==null)
			{				
				DataSet ds = new DataSet();
				DataTable dt = ds.Tables.Add("properties");
				dt.Columns.Add("Name",typeof(String));
				dt.Columns.Add("Value",typeof(String));

				dt.Rows.Add(new Object[]{"Type","Recognizer"});

				dt.Rows.Add(new Object[]{"Name",Name});
				dt.Rows.Add(new Object[]{"Description",Description});
				dt.Rows.Add(new Object[]{"ProgID",ProgID});
				int TagCount=SmartTagCount;
				// A count of zero, or the -1 returned when the count cannot be read, shows as an
				// empty value.
				dt.Rows.Add(new Object[]{"Smart Tag count",(TagCount>0 ?  TagCount.ToString() : string.Empty)});
				dt.Rows.Add(new Object[]{"Filename",FileName});			
				dt.Rows.Add(new Object[]{"Registry ID",_objectIdentifier});
			
				if (MayBeComLibraryRegisteredWithProgID())
				{
					// The trailing question mark marks the type as uncertain when
					// MayBeComLibraryRegisteredWithProgID says the library may be a COM one.
					dt.Rows.Add(new Object[]{"Library type",LibraryType+" ? "});
				}
				else
				{
					dt.Rows.Add(new Object[]{"Library type",LibraryType});
				}
				if (_associatedSmartDocSolution!=null)
				{
					dt.Rows.Add(new Object[]{"Solution Name",_associatedSmartDocSolution.Name});
					dt.Rows.Add(new Object[]{"Solution Location",_associatedSmartDocSolution.DataPath});
					if (_associatedSmartDocSolution.TargetApplications.Length>0)
						dt.Rows.Add(new Object[]{"Solution Target(s)",_associatedSmartDocSolution.TargetApplications});					
					else
						dt.Rows.Add(new Object[]{"Solution Target(s)","Not Specified"});
				}

				CheckForMatchingActions();
				AddSmartTagsToDataSet(ds);			

				StringCollection temp = CombineStringCollections(_loadingAuditMessages,_auditMessages);
                if (IsLoaded && !ISmartTagRecognizerImplemented)
                {
                    // Inserted at index zero so the missing-interface warning is listed before
                    // every other audit message.
                    temp.Insert(0, "The ISmartTagRecognizer interface does not appear to be implemented on this library.  This is a requirement for interaction with Office 2003.");
                }
				AddAuditMessagesToDataTable(dt,temp);

				_generatedDataSet = ds;
			}
			return _generatedDataSet;			
		}

		/// <summary>
		/// Tag names are read by one-based index, 1 through SmartTagCount. Each non-empty name
		/// missing from the actions' SmartTags keys adds an audit message. Nothing is checked until
		/// the actions report AllLoaded.
		/// </summary>
		protected virtual void CheckForMatchingActions()
		{
			if (_actions==null || !_actions.AllLoaded)
				return;

			Hashtable actTable = _actions.SmartTags;
			if (actTable==null)
				return;		

			int ttc = SmartTagCount;
			if (ttc>0)
			{
				for (int k = 1; k <=ttc;k++)
				{
					string ttname=GetSmartTagName(k);
					if (ttname!=null&&ttname.Length>0)
					{
						// ok we should check it now
						if (!actTable.ContainsKey(ttname))
						{
							_auditMessages.Add(string.Format("The [{0}] Smart Tag in this library does not appear to have a matching action",ttname));
							continue;
						}
					}
				}
			}
		}
		
		protected virtual void AddSmartTagsToDataSet(DataSet ds)
		{
			// The table is added even when nothing is loaded or no tags exist, so the generated
			// DataSet has both tables. Each row holds one tag name.
			DataTable dt = ds.Tables.Add("recognizerdetails");
			dt.Columns.Add("Name",typeof(String));
			dt.Columns.Add("Value",typeof(String));

			if (IsLoaded && SmartTagCount>0)
			{
				int ttc = SmartTagCount;
				for (int k = 1; k <=ttc;k++)
				{					
					dt.Rows.Add(new Object[]{"Description",GetSmartTagName(k)});
				}
			}
		}
		#endregion

		#region Recognizer implementation		
		
		/// <summary>
		/// Creating the token list throws a COMException when its library is not registered. In
		/// that case registration is attempted and creation is retried once, and any failure on the
		/// retry becomes OZSmartTagTokenNotRegistered.
		/// </summary>
		protected OZSmartTagToken.SmartTagTokenListClass GetTokenList()
		{
			OZSmartTagToken.SmartTagTokenListClass list = null;

			try 
			{
				list = new SmartTagTokenListClass();
			}
			catch(System.Runtime.InteropServices.COMException) 
			{
				RegisterOZSmartTagToken();

				try 
				{
					list = new SmartTagTokenListClass();
				}
				catch(Exception)
				{
					throw new OZSmartTagTokenNotRegistered();
				}
			}
			return list;			
		}

		protected void RegisterOZSmartTagToken()
		{
			// The DLL is looked for in the current working directory.
			string path = System.Environment.CurrentDirectory;
			string dllpath = "";

			System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);
			// The short form of the path is passed unquoted to regsvr32 below. A zero return
			// leaves dllpath empty, which fails the existence check.
			int ret = PInvoke.GetShortPathName(path+"\\OZSmartTagToken.dll",sb,1024);
			if (ret != 0)
				dllpath = sb.ToString();

			if (System.IO.File.Exists(dllpath))
			{
				try
				{
					System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo("regsvr32","/s "+dllpath);
					startInfo.UseShellExecute=false;
					startInfo.WorkingDirectory=path;
					startInfo.CreateNoWindow=false;			
					// Blocks until regsvr32 exits so that the retry in GetTokenList comes after
					// registration. The /s switch runs it silently.
					using (System.Diagnostics.Process proc = System.Diagnostics.Process.Start(startInfo))
					{
						proc.WaitForExit();
					}
				}
				catch (System.Exception re)
				{
					throw new OZSmartTagTokenNotRegistered("While attempting to register the library, an exception was thrown.",re);
				}
			}			
			else
			{
				throw new OZSmartTagTokenNotRegistered();
			}
		}

		/// <summary>
		/// Requires the loaded object to implement ISmartTagRecognizer2 and does not call
		/// EnsureLoaded. SmartTagInitialize runs before every call. Tokens use one-based starts: in
		/// "hi there", "there" matches at index 3 and becomes start 4, length 5.
		/// </summary>
		public RecognizerResponses Recognize2(string inputText,IF_TYPE type)
		{
			ISmartTagRecognizer2 loadedRecog = _loadedObject as ISmartTagRecognizer2;
			if (loadedRecog!=null)
			{
                loadedRecog.SmartTagInitialize(_applicationName);

                SmartTagRecognizerSite site = new SmartTagRecognizerSite();
				OZSmartTagToken.SmartTagTokenListClass list = GetTokenList();

				System.Text.RegularExpressions.Regex re = new Regex(@"\b[\w-_]+\b");
				System.Text.RegularExpressions.MatchCollection mc =re.Matches(inputText) ;
				
				foreach (Match mtch in mc)
				{
					OZSmartTagToken.SmartTagTokenClass tok=new SmartTagTokenClass();
					ISmartTagTokenProperties props = new SmartTagProperties();
					
					tok.Build(mtch.Value,mtch.Index+1,mtch.Length,ref props);
					ISmartTagToken itok=tok;
					list.Add(ref itok);
				}
				// Email tokens are added after the word tokens, so the list can hold overlapping
				// tokens for the same text.
				this.AddEmailAddressTokens(list,inputText);
				loadedRecog.Recognize2(inputText,type,_localeID,site,_applicationName,list);
				
				RecognizerResponses rr = site.Responses;
				// Labels the result with this recognizer's ToString text.
				rr.RecognizerName=ToString();

				return rr;
			}
			else
			{
				throw new InvalidOperationException("ISmartTagRecognizer2 is not a supported interface on this object.");
			}
		}
		
		/// <summary>
		/// Uses the same one-based start conversion as the word tokens; the pattern is matched
		/// case-insensitively.
		/// </summary>
		protected void AddEmailAddressTokens(OZSmartTagToken.SmartTagTokenListClass list,string testStr)
		{
			Regex rex = new Regex(@"([0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})",RegexOptions.IgnoreCase);
			MatchCollection mc = rex.Matches(testStr);
					
			foreach (Match mtch in mc)
			{
				OZSmartTagToken.SmartTagTokenClass tok=new SmartTagTokenClass();
				ISmartTagTokenProperties props = new SmartTagProperties();
					
				tok.Build(mtch.Value,mtch.Index+1,mtch.Length,ref props);
				ISmartTagToken itok=tok;
				list.Add(ref itok);
			}
		}

		/// <summary>
		/// Returns false instead of throwing when the interface is missing or the call fails. A
		/// failure is also recorded as an audit message.
		/// </summary>
		public bool PropertyPage(int smartTagID)
		{ 			
			EnsureLoaded();

			ISmartTagRecognizer2 loadedRecog = _loadedObject as ISmartTagRecognizer2;

			if (loadedRecog==null)
				return false;
			else
			{
				try
				{
					return loadedRecog.get_PropertyPage(smartTagID,_localeID);
				}
				catch(Exception e)
				{
					_auditMessages.Add("An exception was thrown attempting to get the PropertyPage property for this object: "+e.Message);
					return false;
				}
			}
		}
		
		/// <summary>
		/// Uses only ISmartTagRecognizer, with a new site for each call so responses from different
		/// runs never mix.
		/// </summary>
		public RecognizerResponses Recognize(string inputText,IF_TYPE type)
		{
			ISmartTagRecognizer loadedRecog = _loadedObject as ISmartTagRecognizer;

			SmartTagRecognizerSite site = new SmartTagRecognizerSite();
			loadedRecog.Recognize(inputText,type,_localeID,site);			
			RecognizerResponses rr = site.Responses;
			rr.RecognizerName=ToString();
			return rr;
		}

        
        /// <summary>
        /// Empty when unloaded, when ISmartTagRecognizer is missing, when the value is blank, or
        /// when reading throws. The last two cases add an audit message on every read, so repeated
        /// reads repeat the message.
        /// </summary>
        public string ProgID
		{
			get
			{	
				if (!IsLoaded)
					return string.Empty;
				
				ISmartTagRecognizer loadedRecog = _loadedObject as ISmartTagRecognizer;

				if (loadedRecog!=null)
				{					
					try
					{
						String tempString = loadedRecog.ProgId;
						if (tempString==null||tempString.Length==0)
						{
							_auditMessages.Add("The ProgID for this tag was not specified.  This may cause the tag to fail when used from Office.");
							return string.Empty;
						}
						return tempString;
					}
					catch(Exception e)
					{
						_auditMessages.Add("An exception was thrown attempting to get the ProgID property for this object: "+e.Message);
						return string.Empty;
					}
				}								
				return string.Empty;
			}
		}

		/// <summary>
		/// Same fallbacks and audit behaviour as ProgID, with the name read for _localeID.
		/// </summary>
		public override String Name
		{
			get
			{
				if (!IsLoaded)
					return string.Empty;
				
				ISmartTagRecognizer loadedRecog = _loadedObject as ISmartTagRecognizer;

				if (loadedRecog!=null)
				{					
					try
					{
						String tempString = loadedRecog.get_Name(_localeID);
						if (tempString==null||tempString.Length==0)
						{
							_auditMessages.Add("The name for this tag was not specified.  This will cause the tag to fail when used from Office.");
							return string.Empty;
						}
						return tempString;
					}
					catch(Exception e)
					{
						_auditMessages.Add("An exception was thrown attempting to get the Name property for this object: "+e.Message);
						return string.Empty;
					}
				}								
				return string.Empty;
			}
		}

		/// <summary>
		/// Same fallbacks and audit behaviour as ProgID, read for _localeID.
		/// </summary>
		public string Description
		{
			get
			{
				if (!IsLoaded)
					return string.Empty;
				
				ISmartTagRecognizer loadedRecog = _loadedObject as ISmartTagRecognizer;

				if (loadedRecog!=null)
				{					
					try
					{
						String tempString = loadedRecog.get_Desc(_localeID);
						if (tempString==null||tempString.Length==0)
						{
							_auditMessages.Add("The description for this tag was not specified.");
							return string.Empty;
						}
						return tempString;
					}
					catch(Exception e)
					{
						_auditMessages.Add("An exception was thrown attempting to get the Description property for this object: "+e.Message);
						return string.Empty;
					}
				}								
				return string.Empty;
			}
		}
	
		/// <summary>
		/// Zero when unloaded, and -1 when the interface is missing or the read throws. Callers
		/// treat anything below one as no tags.
		/// </summary>
		public int SmartTagCount
		{
			get
			{
				if (!IsLoaded)
					return 0;

				ISmartTagRecognizer loadedRecog = _loadedObject as ISmartTagRecognizer;
				if (loadedRecog!=null)
				{
					try
					{
						return loadedRecog.SmartTagCount;
					}
					catch(Exception e)
					{
						this._auditMessages.Add("An exception was thrown attempting to get the SmartTagCount property for this object: "+e.Message);
						return -1;
					}
				}	
				else
				{
					return -1;
				}
			}
		}
		
		/// <summary>
		/// Valid indexes run from 1 to SmartTagCount inclusive, and SmartTagCount is reread on
		/// every call. Without ISmartTagRecognizer the index is not checked and an empty string is
		/// returned.
		/// </summary>
		public string GetSmartTagName(int nameIndex)
		{
			EnsureLoaded();
			ISmartTagRecognizer loadedRecog = _loadedObject as ISmartTagRecognizer;
			
			if (loadedRecog!=null)
			{
                if (nameIndex <= 0 || nameIndex > SmartTagCount)
                {
                    throw new ArgumentException("The nameIndex property passed must be greater than or equal to one, and less than the total number of smart tags in this object.");
                }
				try
				{
					return loadedRecog.get_SmartTagName(nameIndex);
				}
				catch (Exception e)
				{
					this._auditMessages.Add("An exception was thrown attempting to get the GetSmartTagName property on index "+nameIndex+" for this object: "+e.Message);					
					return string.Empty;
				}
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Read for _localeID. Empty when the interface is missing or the read throws; a thrown
		/// exception is also logged.
		/// </summary>
		public string SmartTagDownloadURL
		{
			get
			{
				EnsureLoaded();
				ISmartTagRecognizer loadedRecog = _loadedObject as ISmartTagRecognizer;
				
				if (loadedRecog!=null)
				{
					try
					{
						return loadedRecog.get_SmartTagDownloadURL(_localeID);
					}
					catch (Exception e)
					{
						this._auditMessages.Add("An exception was thrown attempting to get the SmartTagDownloadURL property for this object: "+e.Message);											
						return string.Empty;
					}
				}
				else
				{
					return string.Empty;
				}
			}
		}
		#endregion
	}	
}
