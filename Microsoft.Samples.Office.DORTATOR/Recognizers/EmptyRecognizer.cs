/*
 * Fallback recognizer that accepts any registry key. It keeps only the key's name and a load
 * error, so entries in an unrecognized format still appear in the list.
 */
using Microsoft.Office.Interop.SmartTag;

namespace Microsoft.Samples.Office.DORTATOR.Recognizers
{
    public class EmptyRecognizer : Recognizer
    {
        public EmptyRecognizer()
        {
            LoadObject = new LoadObjectCallback(LoadEmptyObject);
        }

        /// <summary>
        /// This never returns null, so it must stay last in the factory's candidate order or it
        /// would take keys meant for every other type.
        /// </summary>
        public override Recognizer CanHandle(Microsoft.Win32.RegistryKey recognizerKey)
        {
            EmptyRecognizer rt = new EmptyRecognizer();
            rt._objectIdentifier = GetNameFromFullRegistryPath(recognizerKey);
            rt._loadError = "Unrecognized registry key format.";
            return rt;
        }

        public override string LibraryType
        {
            get
            {
                return "Empty";
            }
        }

        public override string GetLibraryName()
        {
            return _objectIdentifier;
        }
    }
}
