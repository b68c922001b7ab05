using System;
using Microsoft.Win32;
using Microsoft.Office.Interop.SmartTag;

namespace Microsoft.Samples.Office.DORTATOR.Actions
{
    /// <summary>
    /// This class reperesents a smart tag action that is an     
    /// empty class.  This should be used by any registry keys that 
    /// are unknown as a method of blank filling the collections.
    /// </summary>
    public class EmptyAction : Action
    {
        public EmptyAction() : base()
        {
            LoadObject = new LoadObjectCallback(LoadEmptyObject);	
        }

        /// <summary>
        /// Never returns null, so it can serve as the last handler tried for any key. The result
        /// carries the key's name and a load error rather than a loaded object.
        /// </summary>
        public override Action CanHandle(RegistryKey actionKey)
        {
            EmptyAction act = new EmptyAction();
            act._objectIdentifier = GetNameFromFullRegistryPath(actionKey);
            act._loadError = @"Unrecognized registry key format.";
            return act;
        }

        public override string LibraryType
        {
            get { return "Empty"; }
        }

        public override string GetLibraryName()
        {
            return _objectIdentifier;
        }
    }
}
