/*
 * Callback site handed to a recognizer. Every tag it commits becomes a RecognizerResponse in this
 * site's own Responses list, which is read back after the call.
 */
using System;
using Microsoft.Office.Interop.SmartTag;

namespace Microsoft.Samples.Office.DORTATOR.Recognizers
{
	public class SmartTagRecognizerSite : MarshalByRefObject, ISmartTagRecognizerSite2, ISmartTagRecognizerSite
	{
		private RecognizerResponses _responses = new RecognizerResponses();
		
		public SmartTagRecognizerSite()
		{			
		}

		public RecognizerResponses Responses
		{
			get
			{
				return _responses;
			}
		}

		#region ISmartTagRecognizerSite2 Members

		/// <summary>
		/// Gives the recognizer a new SmartTagProperties bag to fill before committing.
		/// </summary>
		public ISmartTagProperties GetNewPropertyBag()
		{
            return new SmartTagProperties();
		}

		public void CommitSmartTag(string SmartTagName, int Start, int Length, ISmartTagProperties Properties)
		{
			_responses.Add(new RecognizerResponse(SmartTagName,Start,Length,Properties));
		}

		/// <summary>
		/// Records the tag the same way as CommitSmartTag and always returns 0.
		/// </summary>
		public int CommitSmartTag2(string SmartTagName, int Start, int Length, ISmartTagProperties Properties)
		{
			CommitSmartTag(SmartTagName,Start,Length,Properties);
			return 0;
		}

		#endregion
	}
}
