using System;
using Microsoft.Win32;
using Microsoft.Office.Interop.SmartTag;
using OZSmartTagToken;

namespace Microsoft.Samples.Office.DORTATOR.Actions
{
    /// <summary>
    /// This class reperesents a smart tag action that is written to the
    /// COM API.  It can handle actions either in-process or in
    /// an out-of-process COM server as long as the server inforation in the
    /// registry is correct.
    /// </summary>
	public class COMAction : Action
    {
        public COMAction() : base()
        {
            // Set in the constructor so every instance, including those CanHandle creates, loads
            // through COM.
            LoadObject = new LoadObjectCallback(LoadCOMObject);
        }

        public override string GetLibraryName()
        {
            return this._objectIdentifier;
        }

        public override string FileName
        {
            get
            {
                return GetCOMFilePath(this._objectIdentifier);
            }
        }

        /// <summary>
        /// Returns a new, loaded instance and leaves this one unloaded, so the factory's shared
        /// instance can be reused.
        /// </summary>
        public override Action CanHandle(RegistryKey actionKey)
        {
            if (IsComRegistry(actionKey))
            {
                COMAction act = new COMAction();
                // Loads while the key is still open; the caller closes it right after.
                act.LoadObject(actionKey);
                return act;
            }

            return null;
        }

        public override string LibraryType
        {
            get { return "COM"; }
        }
	}
}
