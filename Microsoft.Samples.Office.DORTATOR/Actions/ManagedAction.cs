/*
 * Action for managed smart tag libraries. CanHandle accepts keys that IsManagedRegistry recognizes
 * and returns a new instance already loaded through the LoadManagedObject callback.
 */
using System;
using Microsoft.Win32;
using Microsoft.Office.Interop.SmartTag;

namespace Microsoft.Samples.Office.DORTATOR.Actions
{
	/// <summary>
	/// Summary description for ManagedActionAbstraction.
	/// </summary>
	public class ManagedAction : Action
	{
		public ManagedAction() : base()
		{
            LoadObject = new LoadObjectCallback(LoadManagedObject);
		}

        /// <summary>
        /// Identifier plus assembly file name is the key ActionCollection compares to spot
        /// duplicate registrations of the same library.
        /// </summary>
        public override string GetLibraryName()
        {
            return _objectIdentifier + ":" + _assemblyFileName;
        }

		public override Action CanHandle(RegistryKey actionKey)
		{
            if (IsManagedRegistry(actionKey))
            {
                ManagedAction act = new ManagedAction();
                act.LoadObject(actionKey);
                return act;
            }

            return null;
		}

        public override string LibraryType
        {
            get { return "Managed"; }
        }
	}
}
