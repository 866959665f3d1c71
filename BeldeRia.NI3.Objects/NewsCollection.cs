/*
 * Keyed list of News items on NameObjectCollectionBase, in insertion order with duplicate keys
 * allowed; Add(News) and Remove(News) use the item's ID as the key text.
 */
using System;
using System.Collections.Specialized;

namespace BeldeRia.NI3.Objects
{
	//
	// NewsCollection class
	//
	[Serializable()]
	public class NewsCollection : NameObjectCollectionBase
	{
        #region CTOR methods
        //
        // Default Constructor
        //
        public NewsCollection()
            : base()
        {
            // do nothing special
        } 
        #endregion

        #region Indexers
        public News this[string key]
		{
			get 
			{
				// Null when no item has the key; only the first of several equal keys is reached.
				return ((News) (BaseGet(key)));
			}
			set 
			{
				BaseSet(key, value);
			}
		}

		public News this[int index]
		{
			get 
			{
				// The index is by insertion order; out of range throws
				// ArgumentOutOfRangeException.
				return ((News) (BaseGet(index)));
			}
			set 
			{
				BaseSet(index, value);
			}
        }
        #endregion

        #region Properties
		public string[] AllKeys
		{
			get
			{
				return BaseGetAllKeys();
			}
		}

		public News [] AllValues
		{
			get
			{
				return (News []) BaseGetAllValues(typeof(News));
			}
		}

		/// <summary>
		/// Each stored News as its text (its Title).
		/// </summary>
		public String [] AllStringValues
		{
			get
			{
				return Array.ConvertAll<Object, String>(BaseGetAllValues(), Convert.ToString);
			}
		}

		public bool HasKeys
		{
			get
			{
				return BaseHasKeys();
			}
        }
        #endregion

        #region Methods
		public void Add(String key, News value)
		{
			// Straight equal to BaseAdd
			BaseAdd(key, value);
		}

		public void Add(News value)
		{
			// An item with ID 0 goes in under "0" next to any others with that ID.
			BaseAdd(value.ID.ToString(), value);
		}

		public void Remove(string key)
		{
			BaseRemove(key);
		}

        public void Remove(News news)
        {
			// Drops every entry under the item's ID key.
			BaseRemove(news.ID.ToString());
        }
		public void Remove(int index)
		{
			// Later entries shift down one place after removal.
			BaseRemoveAt(index);
		}

		public void Clear()
		{ 
			BaseClear();
        }
        #endregion
    }
}
