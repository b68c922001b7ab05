/*
 * Recognizer for keys that IsManagedRegistry accepts, loaded through LoadManagedObject.
 */
using Microsoft.Office.Interop.SmartTag;

namespace Microsoft.Samples.Office.DORTATOR.Recognizers
{
	public class ManagedRecognizer : Recognizer
	{		
		protected object _managedRecognizer = null;

		public ManagedRecognizer()
		{
			LoadObject = new LoadObjectCallback(LoadManagedObject);
		}
		
		/// <summary>
		/// Each matching key gets its own loaded instance. Null passes the key on to the next
		/// candidate type.
		/// </summary>
		public override Recognizer CanHandle(Microsoft.Win32.RegistryKey recognizerKey)
		{
			if (IsManagedRegistry(recognizerKey))
			{
				ManagedRecognizer rt = new ManagedRecognizer();
				rt.LoadObject(recognizerKey);	
				return rt;
			}			
			return null;
		}
		
		/// <summary>
		/// Identifier and assembly file name are joined, so two keys count as duplicates only when
		/// both match.
		/// </summary>
		public override string GetLibraryName()
		{
			return _objectIdentifier+":"+this._assemblyFileName;
		}

		
		public override string LibraryType
		{
			get
			{
				return "Managed";
			}
		}
	}
}
