/*
 * Ordered list of RecognizerResponse items from one recognition run, labelled with the
 * recognizer's name.
 */
using System;
using System.Collections;

using Microsoft.Office.Interop.SmartTag;

namespace Microsoft.Samples.Office.DORTATOR.Recognizers
{
	public class RecognizerResponses : MarshalByRefObject 
	{
		ArrayList List = new ArrayList();
		
		private string _recognizerName=string.Empty;

		public RecognizerResponses()
		{			
		}

		public int Count
		{
			get
			{
				return this.List.Count;
			}
		}

		public int Add(RecognizerResponse rec)
		{
			return List.Add(rec);
		}

		public string RecognizerName
		{
			get
			{
				return _recognizerName;
			}
			set
			{
				_recognizerName=value;
			}
		}


		/// <summary>
		/// Both accessors accept only 0 to Count-1 and throw IndexOutOfRangeException otherwise.
		/// The setter replaces an existing slot and cannot append; Add does that.
		/// </summary>
		public RecognizerResponse this[int index] 
		{
			get { 
				if (index < 0 ||
					index >= List.Count)
					throw new IndexOutOfRangeException();
				RecognizerResponse response = null;

				if (List[index] != null) 
					response = ((RecognizerResponse) List[index]);

				return response;
			}
			set { 
				if (index < 0 ||
					index >= List.Count)
					throw new IndexOutOfRangeException();

				List[index] =value;
			}
		}
	}
}
