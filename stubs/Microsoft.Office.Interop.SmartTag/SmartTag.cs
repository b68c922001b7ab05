// Stand-in for the Office 2003 Smart Tag type library (Microsoft.Office.Interop.SmartTag),
// which this machine lacks and no registry serves. It holds only the members that this
// project calls or implements; the indexed COM properties are the get_X methods it calls.
namespace Microsoft.Office.Interop.SmartTag
{
	/// <summary>
	/// How the text handed to a recognizer was cut.
	/// </summary>
	public enum IF_TYPE
	{
		IF_TYPE_PARA,
		IF_TYPE_CELL
	}

	/// <summary>
	/// A property bag of name/value pairs.
	/// </summary>
	public interface ISmartTagProperties
	{
		int Count { get; }
		void Write(string Key, string Value);
		string get_Read(string Key);
		string get_KeyFromIndex(int Index);
		string get_ValueFromIndex(int Index);
	}

	/// <summary>
	/// The read only properties of a token.
	/// </summary>
	public interface ISmartTagTokenProperties
	{
		int Count { get; }
		string get_Read(string Key);
		string get_KeyFromIndex(int Index);
		string get_ValueFromIndex(int Index);
	}

	/// <summary>
	/// A word of the text handed to ISmartTagRecognizer2.Recognize2.
	/// </summary>
	public interface ISmartTagToken
	{
		string Text { get; }
		int Start { get; }
		int Length { get; }
		ISmartTagTokenProperties Properties { get; }
	}

	/// <summary>
	/// The tokens of the text handed to ISmartTagRecognizer2.Recognize2; items count from one.
	/// </summary>
	public interface ISmartTagTokenList
	{
		int Count { get; }
		ISmartTagToken get_Item(int Index);
	}

	public interface ISmartTagRecognizerSite
	{
		ISmartTagProperties GetNewPropertyBag();
		void CommitSmartTag(string SmartTagName, int Start, int Length, ISmartTagProperties Properties);
	}

	public interface ISmartTagRecognizerSite2
	{
		ISmartTagProperties GetNewPropertyBag();
		int CommitSmartTag2(string SmartTagName, int Start, int Length, ISmartTagProperties Properties);
	}

	public interface ISmartTagRecognizer
	{
		string ProgId { get; }
		int SmartTagCount { get; }
		string get_Name(int LocaleID);
		string get_Desc(int LocaleID);
		string get_SmartTagName(int SmartTagID);
		string get_SmartTagDownloadURL(int SmartTagID);
		void Recognize(string Text, IF_TYPE DataType, int LocaleID, ISmartTagRecognizerSite RecognizerSite);
	}

	public interface ISmartTagRecognizer2
	{
		void SmartTagInitialize(string ApplicationName);
		bool get_PropertyPage(int SmartTagID, int LocaleID);
		void Recognize2(string Text, IF_TYPE DataType, int LocaleID, ISmartTagRecognizerSite2 RecognizerSite2, string ApplicationName, ISmartTagTokenList TokenList);
	}

	public interface ISmartTagAction
	{
		string ProgId { get; }
		int SmartTagCount { get; }
		string get_Name(int LocaleID);
		string get_Desc(int LocaleID);
		string get_SmartTagName(int SmartTagID);
		string get_SmartTagCaption(int SmartTagID, int LocaleID);
		int get_VerbCount(string SmartTagName);
		int get_VerbID(string SmartTagName, int VerbIndex);
		string get_VerbCaptionFromID(int VerbID, string ApplicationName, int LocaleID);
		string get_VerbNameFromID(int VerbID);
	}

	public interface ISmartTagAction2
	{
		void SmartTagInitialize(string ApplicationName);
		string get_VerbCaptionFromID2(int VerbID, string ApplicationName, int LocaleID, ISmartTagProperties Properties, string Text, string Xml, object Target);
	}
}
