/*
 * Read-only record of one smart tag committed by a recognizer: tag name, start, length and
 * property bag. Deriving from MarshalByRefObject means it crosses application domains by
 * reference.
 */
using System;
using Microsoft.Office.Interop.SmartTag;

namespace Microsoft.Samples.Office.DORTATOR.Recognizers
{
	public class RecognizerResponse : MarshalByRefObject
	{
		private string _smartTagName=string.Empty;
		private long _start=-1;
		private long _length=-1;
		private ISmartTagProperties _properties=null;

		public RecognizerResponse(string name, long start, long length, ISmartTagProperties props)
		{
		   _smartTagName =name;
		   _start = start;
		   _length = length;
		   _properties = props;
		}

		public ISmartTagProperties Properties
		{
			get
			{
				return _properties;
			}
		}

		public string TagName
		{
			get
			{
				return _smartTagName;
			}
		}

		public long Start
		{
			get
			{
				return _start;
			}
		}

		public long Length
		{
			get
			{
				return _length;
			}
		}
	}
}
