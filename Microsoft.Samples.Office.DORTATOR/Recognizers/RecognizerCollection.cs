/*
 * Fills the collection from the machine-wide and then the per-user smart tag Recognizers registry
 * keys, turning each subkey into a Recognizer through RecognizerFactory. An entry whose library
 * name is already present is not added; the existing one gets a duplicate message instead. Smart
 * tag names from added recognizers are counted in _smartTags.
 */
using System;
using Microsoft.Win32;

namespace Microsoft.Samples.Office.DORTATOR.Recognizers
{
	public class RecognizerCollection : STItemCollection
	{
		public RecognizerCollection()
		{	
		}

		public void LoadRecognizers()
		{
			RegistryKey macKeyParent = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Office\Common\Smart Tag\Recognizers",false);			

			if (macKeyParent!=null)
			{
				LoadRecognizersFromRegistryKey(macKeyParent,false);
				macKeyParent.Close();
			}

			// Read after HKLM, so a recognizer present in both keys stays marked
			// InLocalMachineKey.
			RegistryKey curKeyParent = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\Common\Smart Tag\Recognizers",false);			
		    if (curKeyParent!=null)
			{
				LoadRecognizersFromRegistryKey(curKeyParent,true);
				curKeyParent.Close();
			}

			_allLoaded=true;

			this.List.Sort();
			AfterLoad();
		}
				
		/// <summary>
		/// Linear match on GetLibraryName. The first equal entry is returned, otherwise null.
		/// </summary>
		public Recognizer AlreadyExists(Recognizer newRec)
		{
			foreach (Recognizer rt in List)
			{
				if (rt.GetLibraryName().CompareTo(newRec.GetLibraryName())==0)
					return rt;
			}
			return null;
		}
	
		protected void LoadRecognizersFromRegistryKey(RegistryKey parentKey,bool CurUserKey)
		{
			string[] names = parentKey.GetSubKeyNames();
			foreach (string name in names)
			{				
				RegistryKey recognizerKey = parentKey.OpenSubKey(name);

				Recognizer re = RecognizerFactory.GetRecognizer(recognizerKey);							
				// The key is closed right after the factory returns, so recognizers must read the
				// registry during CanHandle.
				recognizerKey.Close();
				
				Recognizer alreadyExists=null;
				if((alreadyExists = AlreadyExists(re))!=null)
				{      
					alreadyExists.AddLoadingMessage("This tag appears to be duplicated in the registry, usually this occurs when a smart tag is in both the HKLM AND HKCU keys.");
				}
				else
				{
					// check to see if it's in the current user key:
					if (CurUserKey)
					{
						re.InCurrentUserKey=true;
					}
					else
					{
						re.InLocalMachineKey=true;
					}
					List.Add(re);				
					ListSmartTags(re);
				}
			}
		}

		/// <summary>
		/// _smartTags maps each tag name to how many times it was declared: two recognizers both
		/// listing a tag leave its count at 2.
		/// </summary>
		protected void ListSmartTags(Recognizer re)
		{
			int STC = re.SmartTagCount;
			string name = re.Name;

			if (STC<1)
				return;

			
			for (int k = 1; k <= STC;k++)
			{
				string tcName =re.GetSmartTagName(k);
				if (tcName!=null &&  tcName.Length>0)
				{
					if(_smartTags.ContainsKey(tcName))
					{
						int val=(int)_smartTags[tcName];
						_smartTags[tcName]=val+1;					
					}
					else
					{
                        _smartTags.Add(tcName, 1);
					}
				}
			}			
		}
	}
}
