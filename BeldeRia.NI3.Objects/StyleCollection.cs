/*
 * Keyed list of Style objects on NameObjectCollectionBase, in insertion order with duplicate keys
 * allowed; Add(Style) and Remove(Style) use the style's text ID as the key.
 */
using System;
using System.Collections.Specialized;

namespace BeldeRia.NI3.Objects
{
	//
	// StyleCollection class
	//
	[Serializable()]
	public class StyleCollection : NameObjectCollectionBase
	{
        #region CTOR methods
        //
        // Default Constructor
        //
        public StyleCollection()
            : base()
        {
            // do nothing special
        } 
        #endregion

        #region Indexers
        public Style this[string key]
		{
			get 
			{
				// Keys compare without regard to case under the base class's default comparer, so
				// "A" and "a" reach the same entry; null when none match.
				return ((Style) (BaseGet(key)));
			}
			set 
			{
				BaseSet(key, value);
			}
		}

		public Style this[int index]
		{
			get 
			{
				return ((Style) (BaseGet(index)));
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

		public Style [] AllValues
		{
			get
			{
				return (Style []) BaseGetAllValues(typeof(Style));
			}
		}

		/// <summary>
		/// Each stored Style as its text (its NameEn).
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
		public void Add(String key, Style value)
		{
			// Straight equal to BaseAdd
			BaseAdd(key, value);
		}

		public void Add(Style value)
		{
			// ID is already a string, so ToString returns it unchanged; a null ID throws
			// NullReferenceException here.
			BaseAdd(value.ID.ToString(), value);
		}

		public void Remove(string key)
		{
			BaseRemove(key);
		}

        public void Remove(Style style)
        {
			// Removes every entry under that ID, matched without regard to case.
			BaseRemove(style.ID.ToString());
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
