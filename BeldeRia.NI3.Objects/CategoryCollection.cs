/*
 * Stores Category objects under string keys on top of NameObjectCollectionBase, which keeps
 * entries in insertion order and allows several entries with one key. Add(Category) and
 * Remove(Category) derive the key from the category's ID, so a caller mixing them with the
 * explicit-key overloads must use the same text, such as "7" for ID 7.
 */
using System;
using System.Collections.Specialized;

namespace BeldeRia.NI3.Objects
{
    //
    // CategoryCollection class
    //
    [Serializable()]
    public class CategoryCollection : NameObjectCollectionBase
    {
        #region CTOR methods
        //
        // Default Constructor
        //
        public CategoryCollection()
            : base()
        {
            // do nothing special
        }
        #endregion

        #region Indexers

        public Category this[string key]
        {
            get
            {
                // Returns the first entry stored under the key, or null if none; the setter
                // overwrites that first entry or appends a new one.
                return ((Category)(BaseGet(key)));
            }
            set
            {
                BaseSet(key, value);
            }
        }

        public Category this[int index]
        {
            get
            {
                // Positions follow insertion order; an index outside 0 to Count-1 throws
                // ArgumentOutOfRangeException.
                return ((Category)(BaseGet(index)));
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

        public Category[] AllValues
        {
            get
            {
                return (Category[])BaseGetAllValues(typeof(Category));
            }
        }

        /// <summary>
        /// Each stored Category as its text (its Name).
        /// </summary>
        public string[] AllStringValues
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

        public void Add(String key, Category value)
        {
            // Straight equal to BaseAdd
            BaseAdd(key, value);
        }

        public void Add(Category value)
        {
            // Two categories with ID 0, the default, both go in under "0", and BaseAdd keeps both.
            BaseAdd(value.ID.ToString(), value);
        }

        public void Remove(string key)
        {
            BaseRemove(key);
        }

        public void Remove(Category category)
        {
            // BaseRemove drops every entry under that key, so all entries sharing the ID go at
            // once.
            BaseRemove(category.ID.ToString());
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
