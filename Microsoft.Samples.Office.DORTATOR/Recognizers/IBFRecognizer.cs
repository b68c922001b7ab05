/*
 * Recognizer for keys that IsIBFRegistry accepts, loaded through LoadIBFObject. Its library name
 * pairs the registry identifier with the assembly file, so duplicate detection compares both.
 */
using Microsoft.Office.Interop.SmartTag;

namespace Microsoft.Samples.Office.DORTATOR.Recognizers
{
	public class IBFRecognizer : Recognizer
	{
		public IBFRecognizer()
		{
			LoadObject = new LoadObjectCallback(LoadIBFObject);			
		}

		public override Recognizer CanHandle(Microsoft.Win32.RegistryKey recognizerKey)
		{
			if (IsIBFRegistry(recognizerKey))
			{
				IBFRecognizer rt = new IBFRecognizer();
				rt.LoadObject(recognizerKey);	
				return rt;
			}			
			return null;
		}

		/// <summary>
		/// When loading failed, a fixed label replaces the registry identifier that the base class
		/// would show.
		/// </summary>
		public override string ToString()
		{
			if (this.IsLoaded)
				return base.Name;
			else 
				return "Unresolvable IBF Recognizer";
				
		}

		public override string GetLibraryName()
		{
			return _objectIdentifier+":"+this._assemblyFileName;
		}


		public override string LibraryType
		{
			get
			{
				return "Information Bridge - using loader";
			}
		}
	}
}
