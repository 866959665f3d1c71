/*
 * Describes one log entry: an ID, a message, when it was made, where it came from and its severity
 * from LogType. Its ToString returns the message, which is what LogCollection.AllStringValues
 * lists.
 */
using System;

namespace BeldeRia.NI3.Objects
{
	//
	// LogType enumerator
	// 
	public enum LogType
	{
		/// <summary>
		/// Values are ordered by severity, from Debug 0 to Error 2.
		/// </summary>
		Debug	 = 0,		// Information
		Warning  = 1,		// Warning
		Error    = 2,		// Error
	}

	//
	// Log class
	//
	[Serializable()]
	public class Log
	{
		#region Fields/Properties
		// Member variables
		private Int32 _ID;
		private String _Description;
		/// <summary>
		/// The parameterless constructor leaves this at DateTime.MinValue rather than the current
		/// time.
		/// </summary>
		private DateTime _DateCreated;
		private String _Source;
		/// <summary>
		/// The parameterless constructor gives Debug, the lowest severity.
		/// </summary>
		private LogType _Type;		// From LogType enumerator
		#endregion

        #region CTOR methods
		//
		// Default Constructor
		//
		public Log()
			:this(0, String.Empty, DateTime.MinValue, String.Empty, LogType.Debug)
		{

		}

		//
		// Main Constructor
		//
		public Log(Int32 id, String description, DateTime dateCreated, String source, LogType type)
		{
			// Arguments are stored as given, with no checks; null strings stay null and are not
			// replaced by empty ones.
			ID =            id;
			Description =   description;
			DateCreated =   dateCreated;
			Source =        source;
			Type =          type;
		}
        #endregion

        #region Public Properties

        public Int32 ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public String Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        public DateTime DateCreated
        {
            get { return _DateCreated; }
            set { _DateCreated = value; }
        }

        public String Source
        {
            get { return _Source; }
            set { _Source = value; }
        }

        public LogType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gives null when Description was set to null.
        /// </summary>
        public override string ToString()
        {
            return Description;
        } 
        #endregion
	}
}
