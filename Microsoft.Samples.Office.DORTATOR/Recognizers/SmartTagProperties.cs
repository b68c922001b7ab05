/*
 * Property bag passed to recognizers both as token properties and as a committed tag's properties,
 * stored in a NameValueCollection.
 */
using System;
using Microsoft.Office.Interop.SmartTag;
using System.Collections.Specialized;

namespace Microsoft.Samples.Office.DORTATOR.Recognizers
{
	public class SmartTagProperties : MarshalByRefObject, ISmartTagProperties, ISmartTagTokenProperties
	{
		private NameValueCollection _properties = new NameValueCollection();

		public SmartTagProperties()
		{			
		}
		#region ISmartTagProperties Members
		public int Count
		{
			get
			{
				return _properties.Count;
			}
		}

		/// <summary>
		/// Writing an existing key replaces its value rather than adding a second one.
		/// </summary>
		public void Write(string Key, string Value)
		{
			_properties[Key] = Value;
		}

		/// <summary>
		/// Indexes are zero-based in insertion order, and out-of-range values throw
		/// ArgumentException.
		/// </summary>
		public string get_KeyFromIndex(int Index)
		{
			if (Index<0 || Index >= _properties.Count)
			{	
				throw new ArgumentException("The requested index is outside of the bounds of the available list.");
			}
				
			return _properties.Keys[Index];
		}

		/// <summary>
		/// Returns null for a key never written.
		/// </summary>
		public string get_Read(string Key)
		{
			return _properties[Key];
		}

		public string get_ValueFromIndex(int Index)
		{
			if (Index<0 || Index >= _properties.Count)
			{	
				throw new ArgumentException("The requested index is outside of the bounds of the available list.");
			}				
			return _properties[Index];			
		}

		#endregion
	}
}
