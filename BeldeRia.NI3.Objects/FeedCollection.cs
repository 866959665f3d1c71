/*
 * Keyed list of Feed objects, built like the other collections here: NameObjectCollectionBase
 * holds the entries, the typed indexers cast them back, and Add(Feed) and Remove(Feed) key by the
 * feed's ID as text.
 */
using System;
using System.Collections.Specialized;

namespace BeldeRia.NI3.Objects
{
    //
    // FeedCollection class
    //
	[Serializable()]
	public class FeedCollection : NameObjectCollectionBase
	{
        #region CTOR methods
        //
        // Default Constructor (no argument)
        //
        public FeedCollection()
            : base()
        {
            // do nothing special
        } 
        #endregion

        #region Indexers

        public Feed this[string key]
		{
			get 
			{
				// Gives null, not an exception, when no feed has the key; with duplicate keys only
				// the first is returned or replaced.
				return ((Feed) (BaseGet(key)));
			}
			set 
			{
				BaseSet(key, value);
			}
		}

        public Feed this[int index]
		{
			get 
			{
                return ((Feed)(BaseGet(index)));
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

		public Feed [] AllValues
		{
			get
			{
				// BaseGetAllValues builds a new Feed array in insertion order, so changing its
				// slots leaves the collection unchanged.
				return (Feed []) BaseGetAllValues(typeof(Feed));
			}
		}

		/// <summary>
		/// Each stored Feed as its text (its Title).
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

        public void Add(String key, Feed value)
		{
			// Straight equal to BaseAdd
			BaseAdd(key, value);
		}

        public void Add(Feed value)
        {
            BaseAdd(value.ID.ToString(), value);
        }

		public void Remove(string key)
		{
			BaseRemove(key);
		}

        public void Remove(Feed feed)
        {
            // Removes every entry whose key equals the feed's ID, not only this instance.
            BaseRemove(feed.ID.ToString());
        }
		public void Remove(int index)
		{
			BaseRemoveAt(index);
		}

		public void Clear()
		{ 
			BaseClear();
		}
        #endregion
	}
}
