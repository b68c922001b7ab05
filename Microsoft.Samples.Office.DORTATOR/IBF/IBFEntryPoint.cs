/*
 * Reads Information Bridge entry points from a configuration XML document. Each object node under
 * /configuration/UI/EntryPoints becomes an IBFEntryPoint holding its clsid, progid, assembly, type
 * and location attributes. IBFEntryPoints then indexes those entries by clsid.
 */
using System;
using System.Xml;
using System.Collections;

namespace Microsoft.Samples.Office.DORTATOR.IBF
{
	public class IBFEntryPoint
	{
		protected string _clsid = string.Empty;
		protected string _progid = string.Empty;
		protected string _assembly = string.Empty;
		protected string _type = string.Empty;
		protected string _location = string.Empty;

		public IBFEntryPoint(XmlNode entryPointNode) 
		{
			this._clsid = this.GetAttributeString(entryPointNode, "clsid");
			this._progid = this.GetAttributeString(entryPointNode, "progid");
			this._assembly = this.GetAttributeString(entryPointNode, "assembly");
			this._type = this.GetAttributeString(entryPointNode, "type");
			this._location = this.GetAttributeString(entryPointNode, "location");			
		}

		public string ClsId 
		{
			get {return _clsid;}
		}

		public string ProgId
		{
			get {return _progid;}
		}
		
		public string Asssembly
		{
			get {return _assembly;}
		}
		
		public string Type
		{
			get { return _type;}
		}

		public string Location
		{
			get { return _location;}
		}

		/// <summary>
		/// A missing attribute makes the indexer return null, and the exception from reading its
		/// Value is swallowed, so any absent attribute reads as an empty string.
		/// </summary>
		protected string GetAttributeString(XmlNode activeNode, string attributeName)
		{
			try 
			{
				return activeNode.Attributes[attributeName].Value;
			}
			catch (Exception) 
			{ 
			}
			return string.Empty;
		}
	}

	public class IBFEntryPoints : MarshalByRefObject
	{
		/// <summary>
		/// Keys compare case-insensitively, so clsids that differ only in letter case count as one.
		/// </summary>
		protected Hashtable _items = new Hashtable(StringComparer.OrdinalIgnoreCase);
		
		public IBFEntryPoints(XmlDocument ibfConfig) 
		{
			XmlNodeList nodes = ibfConfig.DocumentElement.SelectNodes("/configuration/UI/EntryPoints/object");
			foreach(XmlNode node in nodes) 
			{
				IBFEntryPoint entryPoint = new IBFEntryPoint(node);
				// The first entry for a clsid wins. Nodes without a clsid all share the empty key,
				// so only the first of them is kept.
				if (!_items.ContainsKey(entryPoint.ClsId))
					_items.Add(entryPoint.ClsId, entryPoint);
			}
		}

		public int Count
		{
			get { return _items.Count; }
		}

		public IBFEntryPoint this[string clsid]
		{
			get
			{
				object item = _items[clsid];
				// An unknown clsid yields null rather than an exception.
				if (item == null) return null;
				
				return (IBFEntryPoint) item;
			}
		}
	}
}
