/*
 * Describes a style entry, with English and French names, author details, a StyleType and a CSS
 * file name, all strings except the type. Unlike the other item classes its ID is text, and
 * StyleCollection uses that text directly as the key.
 */
using System;
using BeldeRia.NI3.Objects;

namespace BeldeRia.NI3.Objects
{
	//
	// StyleType enumerator
	// 
	public enum StyleType
	{
		/// <summary>
		/// 0 is not a member, so default(StyleType) names no value; the constructor uses Undefined
		/// instead.
		/// </summary>
		Undefined = -1,		// The status isn't defined
		Css = 1,			// Css type
	}


	//
	// Style class
	//
	[Serializable()]
	public class Style
	{
		#region Fields/Properties
		// Member variables
		private String _ID;
		private String _NameEn;
		private String _NameFr;
		private String _AuthorName;
		private String _AuthorEmail;
		private String _AuthorUrl;
		private StyleType _Type;		// From StyleType enumerator
		/// <summary>
		/// Held as a string; this class does not open or check the file.
		/// </summary>
		private String _CssFile;
		#endregion

        #region CTOR methods       
		//
		// Default Constructor
		//
		public Style()
			: this("")
		{

		}

		//
		// Main Constructor
		//
		public Style(String styleUrl)
		{
			// Every string starts empty and Type Undefined, so the key of a fresh style is the
			// empty string.
			ID =			"";
			NameEn =		"";
            NameFr =		"";
			AuthorName =	"";
			AuthorEmail =	"";
			AuthorUrl =	    "";
			Type =		    StyleType.Undefined;
			CssFile  =		"";
		}
        #endregion

        #region Public Properties

        public String ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public String NameEn
        {
            get { return _NameEn; }
            set { _NameEn = value; }
        }

        public String NameFr
        {
            get { return _NameFr; }
            set { _NameFr = value; }
        }

        public String AuthorName
        {
            get { return _AuthorName; }
            set { _AuthorName = value; }
        }

        public String AuthorEmail
        {
            get { return _AuthorEmail; }
            set { _AuthorEmail = value; }
        }

        public String AuthorUrl
        {
            get { return _AuthorUrl; }
            set { _AuthorUrl = value; }
        }

        public StyleType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        public String CssFile
        {
            get { return _CssFile; }
            set { _CssFile = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gives the English name only; StyleCollection.AllStringValues lists these, whatever the
        /// language.
        /// </summary>
        public override string ToString()
        {
            return NameEn;
        } 
        #endregion
	}
}
