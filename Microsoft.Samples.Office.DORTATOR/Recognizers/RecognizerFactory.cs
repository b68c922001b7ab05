/*
 * Picks a Recognizer type for a registry key by asking shared prototype instances in order. The
 * first non-null CanHandle result wins.
 */
using Microsoft.Win32;

namespace Microsoft.Samples.Office.DORTATOR.Recognizers
{
	public sealed class RecognizerFactory
	{
		/// <summary>
		/// EmptyRecognizer accepts every key, so it must stay last.
		/// </summary>
		static Recognizer[] _recognizers = new Recognizer[]{new IBFRecognizer(),new COMRecognizer(),new ManagedRecognizer(),new EmptyRecognizer()};
		

		private RecognizerFactory()
		{			
		}


		public static Recognizer GetRecognizer(RegistryKey recognizerKey)
		{
            for (int k = 0; k < _recognizers.Length; k++)
            {
                Recognizer rt = _recognizers[k].CanHandle(recognizerKey);
                if (rt != null)
                {
                    return rt;
                }
            }

            // none should fall through
            return null;
		}
	}
}
