/*
 * Keeps Log entries under string keys, in insertion order, using NameObjectCollectionBase;
 * Add(Log) and Remove(Log) take the key from the log's ID, so ID 12 gives "12".
 */
using System;
using System.Collections.Specialized;

namespace BeldeRia.NI3.Objects
{
	//
	// LogCollection class
	//
	[Serializable()]
	public class LogCollection : NameObjectCollectionBase
    {
        #region CTOR methods

        //
        // Default Constructor
        //
		public LogCollection()
			: base()
		{
			// do nothing special
		} 
        #endregion

        #region Indexers
        public Log this[string key]
		{
			get 
			{
				// No match returns null; the setter replaces the first match or appends.
				return ((Log) (BaseGet(key)));
			}
			set 
			{
				BaseSet(key, value);
			}
		}

		public Log this[int index]
		{
			get 
			{
				// The index follows insertion order.
				return ((Log) (BaseGet(index)));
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

		public Log [] AllValues
		{
			get
			{
				return (Log []) BaseGetAllValues(typeof(Log));
			}
		}

		/// <summary>
		/// Each stored Log as its text (its Description).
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
		public void Add(String key, Log value)
		{
			// Straight equal to BaseAdd
			BaseAdd(key, value);
		}

		public void Add(Log value)
		{
			// Logs made with the parameterless constructor all have ID 0 and so share the key "0";
			// BaseAdd keeps each of them.
			BaseAdd(value.ID.ToString(), value);
		}
		public void Remove(string key)
		{
			BaseRemove(key);
		}

        public void Remove(Log log)
        {
			// Removes all entries under the log's ID key, whichever objects they are.
			BaseRemove(log.ID.ToString());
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
