/*
 * Action for Information Bridge libraries. CanHandle accepts keys that IsIBFRegistry recognizes
 * and returns a new instance loaded through the LoadIBFObject callback.
 */
using System;
using Microsoft.Win32;
using Microsoft.Office.Interop.SmartTag;
using Microsoft.Samples.Office.DORTATOR;
using Microsoft.Samples.Office.DORTATOR.IBF;

namespace Microsoft.Samples.Office.DORTATOR.Actions
{
	/// <summary>
	/// IBF Action
	/// </summary>
	public class IBFAction : Action
	{
		public IBFAction() : base() 
		{
			LoadObject = new LoadObjectCallback(LoadIBFObject);
		}

		public override Action CanHandle(RegistryKey actionKey) 
		{
			if (IsIBFRegistry(actionKey))
			{
				IBFAction act = new IBFAction();
				act.LoadObject(actionKey);
				return act;
			}
			return null;
		}

		public override string GetLibraryName() 
		{
			// Adding the assembly file name lets ActionCollection tell apart entries that share an
			// identifier but name different assemblies.
			return _objectIdentifier + ":" + _assemblyFileName;
		}

		/// <summary>
		/// Unlike the base class, an unloaded instance shows a fixed label instead of the registry
		/// identifier.
		/// </summary>
		public override string ToString() 
		{
			if (IsLoaded)
				return base.Name;
			else
				return "Unresolvable IBF Action";
		}

		public override string LibraryType 
		{
			get { return "Information Bridge - using loader"; }
		}
	}
}
