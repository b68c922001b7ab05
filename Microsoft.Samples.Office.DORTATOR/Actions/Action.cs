using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using Microsoft.Win32;
using Microsoft.Office.Interop.SmartTag;
using OZSmartTagToken;
using System.Runtime.InteropServices;

namespace Microsoft.Samples.Office.DORTATOR.Actions
{
	/// <summary>
	/// Base wrapper for a smart tag action library.
	/// </summary>
	public abstract class Action : STItemBase 
    {
        /// <summary>
        /// Stays null until set; while null, or while the collection is not fully loaded,
        /// CheckForMatchingRecognizers reports nothing.
        /// </summary>
        protected STItemCollection _recognizers = null;
        /// <summary>
        /// Set by any accessor that finds the loaded object lacks ISmartTagAction. CreateDataset
        /// reads it only after the property rows have been fetched, so those reads must come first.
        /// </summary>
        protected bool ISmartTagActionNotSupported = false;

        protected Action() : base()
        {
        }

        /// <summary>
        /// Returns a loaded action for the registry key if this type of
        /// action can handle it, otherwise null.
        /// </summary>
        public abstract Action CanHandle(RegistryKey actionKey);

        /// <summary>
        /// The collection of recognizers used to check that each smart tag
        /// in this library has a matching recognizer.
        /// </summary>
        public STItemCollection Recognizers
        {
            set { _recognizers = value; }
        }

        /// <summary>
        /// Determines if the COM object supports ISmartTagAction2.
        /// </summary>
        public bool SupportsISmartTagAction2
        {
            get
            {
                EnsureLoaded();
                return (this._loadedObject is ISmartTagAction2);
            }
        }

        /// <summary>
        /// Wrapper method to initialize the COM object represented
        /// by this class.
        /// </summary>
        public void InitializeSmartTag()
        {
            // Only ISmartTagAction2 objects receive SmartTagInitialize. An unloaded object, or one
            // with only ISmartTagAction, is left untouched.
            if (IsLoaded)
            {
                ISmartTagAction2 act2 = this._loadedObject as ISmartTagAction2;
                if (act2 != null)
                    act2.SmartTagInitialize(this._applicationName);
            }
        }

        /// <summary>
        /// This is typically used to display the library in XML components
        /// such as TreeViews.
        /// </summary>
        /// <returns>The human readable name of the action, if available, otherwise
        /// the registry identifier of the library will be returned.</returns>
        public override string ToString()
        {
            // Falls back to the registry identifier so an unloaded library still has a label.
            if (this.IsLoaded)
                return this.Name;
            else
                return _objectIdentifier;
        }

        /// <summary>
        /// Generates a dataset of the data to be displayed.  All sublcasses should
        /// override this method to add the data related to this object.
        /// </summary>
        /// <returns>A "hierarchical" set of data objects in a dataset.  Not
        /// all objects will use all the child data.  When overriden, subclasses should
        /// call the base method first, then append their own data to the complete set,
        /// this allows subclasses to share common data, and also customize as necessary.</returns>
        #region GenerateSTObjectDataSetForGrid
        public override System.Data.DataSet Data
        {
            get
            {
                return CreateDataset();
            }
        }
        #endregion

        /// <summary>
        /// Creates the dataset to display.  This will not reload the dataset if
        /// the dataset has already been generated.  Subclasses should override this to 
        /// add additional properties or datarows.
        /// </summary>
        /// <returns>A data object representing all the properties and data associated with
        /// the action.</returns>
        protected virtual System.Data.DataSet CreateDataset()
        {
            // Built once and cached. Audit messages added later do not appear until
            // _generatedDataSet is cleared.
            if (this._generatedDataSet == null)
            {
                // Runs before any property is read, so ISmartTagAction2 libraries are initialized
                // with the application name first.
                InitializeSmartTag();

                System.Data.DataSet ds = new System.Data.DataSet();
                System.Data.DataTable dt = ds.Tables.Add("properties");
                dt.Columns.Add("Name", typeof(string));
                dt.Columns.Add("Value", typeof(string));

                // The Name, Description and ProgID reads add audit messages and may set
                // ISmartTagActionNotSupported. They must stay ahead of the audit merge below.
                dt.Rows.Add(new object[] {"Type", "Action"});
                dt.Rows.Add(new object[] {"Name", this.Name});
                dt.Rows.Add(new object[] {"Description", this.Description});
                dt.Rows.Add(new object[] {"ProgID", this.ProgID});

                // -1 (failure or missing interface), 0 (not loaded) and an actual zero all show as
                // an empty cell.
                int count = this.SmartTagCount;
                dt.Rows.Add(new object[] {"Smart Tag count", (count > 0 ? count.ToString() : System.String.Empty)});
                dt.Rows.Add(new object[] {"Filename", this.FileName});
                dt.Rows.Add(new object[] {"Registry ID", this._objectIdentifier});

                // The " ? " suffix marks a library type that may instead be a COM library
                // registered by ProgID.
                if (MayBeComLibraryRegisteredWithProgID())
                    dt.Rows.Add(new object[] {"Library type", LibraryType + " ? "});
                else
                    dt.Rows.Add(new object[] {"Library type", LibraryType});

                // If this came from an isw, then there will be solution
                // information set on the internal variable.
                if (_associatedSmartDocSolution != null)
                {
                    dt.Rows.Add(new object[] {"Solution Name", _associatedSmartDocSolution.Name});
                    dt.Rows.Add(new object[] {"Solution Location", _associatedSmartDocSolution.DataPath});
                    
                    // An empty target list shows "Not Specified" instead of an empty value.
                    if (_associatedSmartDocSolution.TargetApplications.Length > 0)
                        dt.Rows.Add(new object[] {"Solution Target(s)", _associatedSmartDocSolution.TargetApplications});
                    else
                        dt.Rows.Add(new object[] {"Solution Target(s)", "Not Specified"});
                }

                // Must run before the audit merge so its missing-recognizer messages are included.
                CheckForMatchingRecognizers();

                AddSmartTagDetails(ds);

                // Merged after every COM read above, so messages raised while building the rows
                // are captured.
                StringCollection audits = CombineStringCollections(_loadingAuditMessages, _auditMessages);
                // Inserted at index 0 so the missing-interface message is listed first.
                if (IsLoaded && this.ISmartTagActionNotSupported)
                    audits.Insert(0, "This library does not implement the ISmartTagAction interface which is required for an Office 2003 Smart Tag.");

                AddAuditMessagesToDataTable(dt, audits);
                _generatedDataSet = ds;
            }

            return _generatedDataSet;
        }

        protected virtual void CheckForMatchingRecognizers()
        {
            // Only compares names when the recognizer list is complete. A partial list would
            // report tags as unmatched when they are not.
            if (this._recognizers != null && this._recognizers.AllLoaded)
            {
                Hashtable recs = this._recognizers.SmartTags;
                if (recs == null)
                    return;

                int count = this.SmartTagCount;
                if (count > 0)
                {
                    // Smart tag indexes are 1-based. A count of -1 or 0 skips the loop.
                    for (int j = 1; j <= count; j++)
                    {
                        string name = GetSmartTagName(j);
                        // Empty names, which failed reads return, are skipped rather than
                        // reported.
                        if (name != null && name.Length > 0 && !recs.ContainsKey(name))
                            _auditMessages.Add(String.Format("The [{0}] Smart Tag in this library does not appear to have at least one matching recognizer", name));
                    }
                }
            }
        }

        /// <summary>
        /// Fills every column with an empty string and returns the row so the caller can set only
        /// some cells.
        /// </summary>
        protected DataRow AddEmptyDataRow(DataTable dt)
        {
            int cols = dt.Columns.Count;
            string[] pars = new string[cols];
            for (int z = 0; z < cols; z++)
                pars[z] = string.Empty;
            return dt.Rows.Add(pars);
        }

        /// <summary>
        /// One row per smart tag holds its name, caption and first verb. Later verbs and extra
        /// properties go on added rows whose name columns stay empty. Example: a tag with two
        /// verbs, the first having three properties, gives four rows. Row 1 holds the tag, verb 1
        /// and property 0, rows 2–3 hold properties 1–2, and row 4 holds verb 2.
        /// </summary>
        protected virtual void AddSmartTagDetails(DataSet ds)
        {
            DataTable dt = ds.Tables.Add("actiondetails");
            DataRow row = null;
            
            dt.Columns.Add("Type (namespace)", typeof(string));
            dt.Columns.Add("Menu Caption", typeof(string));
            dt.Columns.Add("VerbID", typeof(string));
            dt.Columns.Add("Menu item", typeof(string));

            dt.Columns.Add("Verb Name", typeof(string));
            dt.Columns.Add("Verb Property Key", typeof(string));
            dt.Columns.Add("Verb Property Value", typeof(string));

            if (IsLoaded)
            {
                int count = this.SmartTagCount;
                string smartTagName, smartTagCaption;

                for (int j = 1; j <= count; j++)
                {
                    smartTagName = GetSmartTagName(j);
                    smartTagCaption = GetSmartTagCaption(j);

                    if (smartTagName != null && smartTagName.Length > 0)
                    {
                        // Add this smart tag "type" to the dataset.
                        row = AddEmptyDataRow(dt);
                        row[0] = smartTagName;
                        row[1] = smartTagCaption;

                        // Get the verbs
                        int verbs = this.VerbCount(smartTagName);
                        // VerbCount returns -1 on failure, which is treated the same as no verbs.
                        if (verbs > 0)
                        {
                            for (int k=1; k <= verbs; k++)
                            {
                                int verbID = this.VerbID(smartTagName, k);

                                // row is either the tag's row or the empty row added after the
                                // previous verb, so each verb fills a row already in place.
                                row[2] = verbID.ToString();
                                // A fresh bag per verb keeps properties from the previous verb out
                                // of this one.
                                ISmartTagProperties stProps = new Microsoft.Samples.Office.DORTATOR.Recognizers.SmartTagProperties();
                                row[3] = this.GetCaptionFromIDOnAppropriateInterface(verbID, ref stProps);
                                row[4] = this.VerbNameFromID(verbID);

                                if (stProps.Count > 0)
                                {
                                    int pc = stProps.Count;
                                    for (int m=0; m < pc; m++)
                                    {
                                        // The first property shares the verb's row; each later
                                        // property gets its own row.
                                        if (m > 0)
                                            row = AddEmptyDataRow(dt);
                                        row[5] = stProps.get_KeyFromIndex(m);
                                        row[6] = stProps.get_ValueFromIndex(m);
                                    }
                                }

                                // Add an empty row for styling, unless it's the last row..
                                if (k < verbs)
                                    row = AddEmptyDataRow(dt);
                            }
                        }
                    }
                } // foreach SmartTagName
            } // if is Loaded
        }

        /// <summary>
        /// Tries ISmartTagAction2 first and falls back to ISmartTagAction when that yields an empty
        /// caption or throws. Failures are recorded as audit messages. The result is an empty
        /// string, never an exception.
        /// </summary>
        public string GetCaptionFromIDOnAppropriateInterface(int verbID, ref ISmartTagProperties inProps)
        {
            string rtn = String.Empty;

            try
            {
                // If the SmartTag implements the ISmartTagAction2 interface, use
                // the VerbCaptionFromID2 method to retrieve the captions.  Note: It's
                // only become apparent why this is used over the ISmartTagAction method
                // is with Word's CustomXMLState property.  It's sometimes (not diganosed
                // why) does not return a good value back from the ISmartTagAction.CaptionFromID()
                // method, but does work with the ISmartTagAction2 version.
                if (this.SupportsISmartTagAction2)
                {
                    try
                    {
                        ISmartTagProperties stProps = null;
                        // When the caller supplies a bag it is passed through, so the caller can
                        // read back properties the call writes into it.
                        if (inProps != null)
                            stProps = inProps;
                        else 
                            stProps = new Microsoft.Samples.Office.DORTATOR.Recognizers.SmartTagProperties();

                        rtn = this.GetVerbCaptionFromID2(verbID, ref stProps);
                        // An empty version-2 caption is not returned; it falls through to the
                        // version-1 call.
                        if (rtn.Length > 0)
                            return rtn;
                    }
                    catch (NotImplementedException)
                    {
                        _auditMessages.Add("For the verb id " + verbID + " VerbCaptionFromID2 not implemented on an object that implements the ISmartTagAction2 interface.");
                    }
                    catch (Exception ex)
                    {
                        _auditMessages.Add(@"An unexpected exception occured while attempting to call the VerbCaptionFromID2 on the ISmartTagAction2 inteface on the id " + verbID + "with the following message: " + ex.Message);
                    }
                }
                
                // Reached when the library lacks ISmartTagAction2, or when the version-2 call gave
                // an empty caption or threw.
                rtn = this.VerbCaptionFromID(verbID);
                return rtn;
            }
            catch(Exception exc)
            {
                _auditMessages.Add("Calling VerbCaptionFromID on this object with an ID of " + verbID + " returned an exception with the following message: " + exc.Message);
            }

            return string.Empty;
        }

        #region ISmartTagAction

        /// <summary>
        /// Accessor for the ProgID property on the ISmartTagAction
        /// interface that represents the ProgID of the library
        /// implementing the interface.
        /// </summary>
        /// <returns>Contains a string with the ProgID used to 
        /// instantiate the object.
        /// </returns>
        public string ProgID
        {
            get
            {
                // Each read that finds the ProgID empty or failing adds another audit message, so
                // repeated reads repeat the message.
                if (IsLoaded)
                {
                    ISmartTagAction act = null;
                    if ((act = this._loadedObject as ISmartTagAction) != null)
                    {
                        try
                        {
                            string pid = act.ProgId;
                            if (pid == null || pid.Length == 0)
                            {
                                _auditMessages.Add("The ProgID for this tag was not specified.  This may cause the tag to fail when used from Office.");
                                return String.Empty;
                            }
                            return pid;
                        }
                        catch (Exception exc)
                        {
                            _auditMessages.Add("An exception was thrown attempting to get the ProgID property for this object: " + exc.Message);
                            return String.Empty;
                        }
                    }
                    else
                    {
                        this.ISmartTagActionNotSupported = true;
                        return String.Empty;
                    }
                }
                else
                    return String.Empty;
            }
        }

        /// <summary>
        /// Accessor for the Name property on the ISmartTagAction
        /// interface that represents the Name of the library
        /// implementing the interface.
        /// </summary>
        /// <returns>Contains the string value of the Name from the 
        /// object.</returns>
        public override string Name
        {
            get
            {
                if (IsLoaded)
                {
                    ISmartTagAction act = this._loadedObject as ISmartTagAction;
                    if (act != null)
                    {
                        try
                        {
                            // The name is requested for _localeID, so it can differ per locale.
                            string nm = act.get_Name(this._localeID);
                            if (nm == null || nm.Length == 0)
                            {
                                _auditMessages.Add("The name for this tag was not specified.  This will cause the tag to fail when used from Office.");
                                return String.Empty;
                            }
                            return nm;
                        }
                        catch (Exception exc)
                        {
                            _auditMessages.Add("An exception was thrown attempting to get the Name property for this object: " + exc.Message);
                            return String.Empty;
                        }
                    }
                    else
                    {
                        this.ISmartTagActionNotSupported = true;
                        return String.Empty;
                    }
                }
                else
                    return String.Empty;
            }
        }

        /// <summary>
        /// Accessor for the Desc and Description properties on the
        /// ISmartTagAction interface that represent a human readable
        /// description of the smart tag being referred to.  
        /// </summary>
        /// <returns>Contains the string value of the Description from the 
        /// object.</returns>
        public string Description
        {
            get
            {
                if (IsLoaded)
                {
                    ISmartTagAction act = this._loadedObject as ISmartTagAction;
                    if (act != null)
                    {
                        try
                        {
                            string desc = act.get_Desc(this._localeID);
                            if (desc == null || desc.Length == 0)
                            {
                                _auditMessages.Add("The Description for this tag was not specified.");
                                return String.Empty;
                            }

                            return desc;
                        }
                        catch (Exception exc)
                        {
                            _auditMessages.Add("An exception was thrown attempting to get the Description property for this object: " + exc.Message);
                            return String.Empty;
                        }
                    }
                    else
                    {
                        this.ISmartTagActionNotSupported = true;
                        return String.Empty;
                    }
                }
                else
                    return String.Empty;
            }
        }

        /// <summary>
        /// Accessor for the SmartTagCount property on the ISmartTagAction
        /// interface that represents how many smart tags are registered
        /// on that object.
        /// </summary>
        /// <returns>Contains integer representing the smart tag count or -1
        /// if unable to get that count.</returns>
        public int SmartTagCount
        {
            get
            {
                // Returns 0 when not loaded, and -1 when the interface is missing or the call
                // throws. Callers treat anything below 1 as no smart tags.
                if (IsLoaded)
                {
                    ISmartTagAction act = this._loadedObject as ISmartTagAction;
                    if (act != null)
                    {
                        try
                        {
                            return act.SmartTagCount;
                        }
                        catch (Exception exc)
                        {
                            _auditMessages.Add("An exception was thrown attempting to get the SmartTagCount property for this object: " + exc.Message);
                            return -1;
                        }
                    }
                    else
                    {
                        this.ISmartTagActionNotSupported = true;
                        return -1;
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// Accessor for the GetSmartTagName property on the ISmartTagAction
        /// interface that accepts a name index and returns a smart tag name.
        /// </summary>
        /// <param name="nameIndex">The integer index of a method to call that 
        /// retrieves the name of that smart tag.</param>
        /// <returns>The string value of the smart tag parameter at the index 
        /// requestion.</returns>
        /// <exception cref="ArgumentException">If nameIndex is less than or equal to 
        /// zero, or is greater than smart tag count.</exception>
        public string GetSmartTagName(int nameIndex)
        {
            EnsureLoaded();

            ISmartTagAction act = this._loadedObject as ISmartTagAction;
            if (act != null)
            {
                // The valid range is 1 to SmartTagCount inclusive. The count is re-read from the
                // COM object on each call. When it is -1, every index throws.
                if (nameIndex <=0 || nameIndex > this.SmartTagCount)
                    throw(new ArgumentException("The nameIndex property passed must be greater than or equal to one, and less than the total number of smart tags in this object."));

                try
                {
                    return act.get_SmartTagName(nameIndex);
                }
                catch (Exception exc)
                {
                    _auditMessages.Add("An exception was thrown attempting to get the GetSmartTagName property on index " + nameIndex + " for this object: " + exc.Message);
                    return String.Empty;
                }
            }
            else
            {
                this.ISmartTagActionNotSupported = true;
                return String.Empty;
            }
        }

        /// <summary>
        /// Accessor for the GetSmartTagCaption property on the ISmartTagAction
        /// interface that accepts a smart tag id and returns a smart tag caption.
        /// </summary>
        /// <param name="smartTagID">The integer index of a method to call that 
        /// retrieves the caption of that smart tag.</param>
        /// <returns>The string value of the caption at the index 
        /// requestion.</returns>
        /// <exception cref="ArgumentException">If smartTagID is less than or equal to 
        /// zero, or is greater than smart tag count.</exception>
        public string GetSmartTagCaption(int smartTagID)
        {
            EnsureLoaded();

            ISmartTagAction act = this._loadedObject as ISmartTagAction;
            if (act != null)
            {
                // Same 1-based range check as GetSmartTagName, against a freshly read count.
                if (smartTagID <=0 || smartTagID > this.SmartTagCount)
                    throw(new ArgumentException("The smartTagID property passed must be greater than or equal to one, and less than the total number of smart tags in this object."));

                try
                {
                    return act.get_SmartTagCaption(smartTagID, this._localeID);
                }
                catch (Exception exc)
                {
                    _auditMessages.Add("An exception was thrown attempting to get the GetSmartTagCaption property on index " + smartTagID + " for this object: " + exc.Message);
                    return String.Empty;
                }
            }
            else
            {
                this.ISmartTagActionNotSupported = true;
                return String.Empty;
            }
        }

        public int VerbCount(string smartTagName)
        {
            EnsureLoaded();

            ISmartTagAction act = this._loadedObject as ISmartTagAction;
            if (act != null)
            {
                try
                {
                    // -1 signals failure; callers looping up to the count then do nothing.
                    return act.get_VerbCount(smartTagName);
                }
                catch (Exception exc)
                {
                    _auditMessages.Add("An exception was thrown attempting to get the VerbCount property for the smart tag [" + smartTagName + "] for this object: " + exc.Message);
                }
            }
            else
                this.ISmartTagActionNotSupported = true;

            return -1;
        }

        public int VerbID(string smartTagName, int verbIndex)
        {
            EnsureLoaded();

            ISmartTagAction act = this._loadedObject as ISmartTagAction;
            if (act != null)
            {
                try
                {
                    // verbIndex is 1-based, as the caller's loop supplies it. -1 is returned on
                    // failure.
                    return act.get_VerbID(smartTagName, verbIndex);
                }
                catch (Exception exc)
                {
                    _auditMessages.Add("An exception was thrown attempting to get the VerbID property on index " + verbIndex + " for the smart tag with a name of [" + smartTagName + "] with: " + exc.Message);
                }
            }
            else
                this.ISmartTagActionNotSupported = true;

            return -1;
        }

        /// <summary>
        /// Does not catch exceptions; they reach the caller, which records them. Returns an empty
        /// string when ISmartTagAction2 is not implemented.
        /// </summary>
        public string GetVerbCaptionFromID2(int VerbID, ref ISmartTagProperties properties)
        {
            ISmartTagAction2 act = _loadedObject as ISmartTagAction2;
            if (act != null)
            {
                return act.get_VerbCaptionFromID2(VerbID, _applicationName, _localeID, 
                    properties, String.Empty, String.Empty, null);
            }
            else
            {
                return String.Empty;
            }
        }

        public string VerbCaptionFromID(int verbId)
        {
            EnsureLoaded();

            ISmartTagAction act = this._loadedObject as ISmartTagAction;
            if (act != null)
            {
                try
                {
                    return act.get_VerbCaptionFromID(verbId, _applicationName, _localeID);
                }
                catch (Exception exc)
                {
                    _auditMessages.Add("An exception was thrown attempting to get the VerbCaptionFromID property on verb id " + verbId + " for the application [" + this._applicationName + "] with: " + exc.Message);
                }
            }
            else
                this.ISmartTagActionNotSupported = true;

            return String.Empty;
        }

        public string VerbNameFromID(int verbId)
        {
            EnsureLoaded();

            ISmartTagAction act = this._loadedObject as ISmartTagAction;
            if (act != null)
            {
                try
                {
                    return act.get_VerbNameFromID(verbId);
                }
                catch (Exception exc)
                {
                    _auditMessages.Add("An exception was thrown attempting to get the VerbNameFromID property on verb id " + verbId + " with: " + exc.Message);
                }
            }
            else
                this.ISmartTagActionNotSupported = true;

            return String.Empty;
        }

        #endregion

    }
}
