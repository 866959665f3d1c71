/*
 * Names a category and owns the FeedCollection of feeds filed under it; CategoryCollection keys
 * categories by ID and lists them by Name through ToString.
 */
using System;

namespace BeldeRia.NI3.Objects
{
    //
    // Category class
    //
    [Serializable()]
    public class Category
    {
        #region Fields/Properties
        // Member variables
        private Int32 _ID;
        private String _Name;
        private FeedCollection _FeedList;
        #endregion

        #region CTOR methods
        //
        // Default Constructor
        //
        public Category()
            : this(0, String.Empty)
        {

        }

        //
        // Main Constructor
        //
        public Category(Int32 idCategory, String name)
        {
            // Values go through the properties, which only store them; the parameterless
            // constructor passes 0 and an empty name.
            ID = idCategory;
            Name = name;
            // Each category gets its own empty FeedCollection, so FeedList is non-null until a
            // caller sets it to null.
            FeedList = new FeedCollection();
        }
        #endregion

        #region Public Properties

        public Int32 ID
        {
            get
            {
                return _ID;
            }
            set
            {
                _ID = value;
            }
        }

        public String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        public FeedCollection FeedList
        {
            get
            {
                return _FeedList;
            }
            set
            {
                _FeedList = value;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// CategoryCollection.AllStringValues reads this, so it yields the Name of each entry.
        /// </summary>
        public override string ToString()
        {
            return Name;
        } 
        #endregion
    }
}
