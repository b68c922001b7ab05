/*
 * Recognizer for registry keys that IsComRegistry accepts. Loading goes through the LoadCOMObject
 * callback, and FileName is resolved from the registry identifier by GetCOMFilePath.
 */
using Microsoft.Office.Interop.SmartTag;

namespace Microsoft.Samples.Office.DORTATOR.Recognizers
{
	public class COMRecognizer : Recognizer
	{
		public COMRecognizer()
		{
			LoadObject = new LoadObjectCallback(LoadCOMObject);
		}

		public override string GetLibraryName()
		{
			return _objectIdentifier;
		}

		public override string FileName
		{
			get
			{
				return GetCOMFilePath(_objectIdentifier);
			}
		}

		/// <summary>
		/// Each matching key gets a new, loaded instance. Null tells the factory to try the next
		/// type.
		/// </summary>
		public override Recognizer CanHandle(Microsoft.Win32.RegistryKey recognizerKey)
		{
			if (IsComRegistry(recognizerKey))
			{
				COMRecognizer rt = new COMRecognizer();
				rt.LoadObject(recognizerKey);							
				return rt;	
			}			
			return null;
		}


		public override string LibraryType
		{
			get
			{
                return "COM";
			}
		}
	}
}
