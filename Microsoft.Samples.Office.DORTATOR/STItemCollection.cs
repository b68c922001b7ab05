/*
 * Base for the collections of smart tag items: an ArrayList of STItemBase objects plus settings
 * that are pushed down to each item. Subclasses fill List and the _smartTags table, then set
 * _allLoaded. AfterLoad copies the current application name and locale into every item, and the
 * AppName and Locale setters do the same for items already present. Items added through Add
 * receive these settings only when AfterLoad runs or a setter is called again.
 */
using System;
using System.Collections;

namespace Microsoft.Samples.Office.DORTATOR
{
	/// <summary>
	/// Summary description for STItemCollection.
	/// </summary>
	public abstract class STItemCollection : System.MarshalByRefObject
    {
        protected ArrayList List = new ArrayList();
        /// <summary>
        /// Defaults used until AppName or Locale is set; 1033 is the LCID for English (United
        /// States).
        /// </summary>
        protected string _appName = "Word.Application.11";
        protected int _lcid = 1033;
        /// <summary>
        /// Maps a smart tag name to the number of items that declare it, as filled in by
        /// subclasses.
        /// </summary>
        protected Hashtable _smartTags = new Hashtable();
        protected bool _allLoaded = false;

        protected STItemCollection()
        {
        }

        public virtual void AfterLoad()
        {
            foreach(STItemBase item in this.List)
            {
                item.AppName = this._appName;
                item.Locale = this._lcid;
            }
        }

        public Hashtable SmartTags
        {
            get { return this._smartTags; }
        }

        public bool AllLoaded
        {
            get {return this._allLoaded;}
        }

        public virtual string AppName
        {
            set 
            {
                this._appName = value;
                if(List.Count > 0)
                    foreach(STItemBase rec in List)
                        rec.AppName = this._appName;
            }

            get { return this._appName; }
        }

        public virtual int Locale
        {
            set 
            {
                this._lcid = value;
                if(List.Count > 0)
                    foreach(STItemBase rec in List)
                        rec.Locale = this._lcid;
            }

            get { return this._lcid; }
        }

        public int Add(STItemBase rec)
        {
            return List.Add(rec);
        }

        /// <summary>
        /// Delegates to ArrayList, which throws when index and count do not describe a range inside
        /// the list.
        /// </summary>
        public IEnumerator GetEnumerator(int index, int count)
        {
            return List.GetEnumerator(index, count);
        }

        public IEnumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }

        public STItemBase this[int index]
        {
            get
            {
                // An out-of-range index throws IndexOutOfRangeException. An element that is null
                // or is not an STItemBase comes back as null.
                if (index < 0 || index >= List.Count)
                    throw new IndexOutOfRangeException();
                
                STItemBase item = null;
                if (List[index] != null)
                    item = List[index] as STItemBase;

                return item;
            }
            set
            {
                if (index < 0 || index >= this.List.Count)
                    throw new IndexOutOfRangeException();

                this.List[index] = value;
            }
        }
    }
}
