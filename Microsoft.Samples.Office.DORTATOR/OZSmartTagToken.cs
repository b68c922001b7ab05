using System.Collections;
using Microsoft.Office.Interop.SmartTag;

namespace OZSmartTagToken
{
	/// <summary>
	/// A word of the text that Recognizer.Recognize2 hands to a recognizer.
	/// </summary>
	public class SmartTagTokenClass : ISmartTagToken
	{
		private string _text = string.Empty;
		private int _start = 0;
		private int _length = 0;
		private ISmartTagTokenProperties _properties = null;

		/// <summary>
		/// Start is stored as given. Recognizer passes the match index plus one, so for its tokens
		/// Start counts characters from one.
		/// </summary>
		public void Build(string text, int start, int length, ref ISmartTagTokenProperties properties)
		{
			_text = text;
			_start = start;
			_length = length;
			_properties = properties;
		}

		public string Text
		{
			get { return _text; }
		}

		public int Start
		{
			get { return _start; }
		}

		public int Length
		{
			get { return _length; }
		}

		public ISmartTagTokenProperties Properties
		{
			get { return _properties; }
		}
	}

	/// <summary>
	/// The tokens that Recognizer.Recognize2 hands to a recognizer; items count from one.
	/// </summary>
	public class SmartTagTokenListClass : ISmartTagTokenList
	{
		private ArrayList _tokens = new ArrayList();

		public void Add(ref ISmartTagToken token)
		{
			_tokens.Add(token);
		}

		public int Count
		{
			get { return _tokens.Count; }
		}

		/// <summary>
		/// Index counts from one, so item 1 is the first token added. Zero or an index past Count
		/// throws from the ArrayList.
		/// </summary>
		public ISmartTagToken get_Item(int Index)
		{
			return (ISmartTagToken)_tokens[Index - 1];
		}
	}
}
