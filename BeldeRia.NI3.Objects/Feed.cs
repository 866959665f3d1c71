using System;

namespace BeldeRia.NI3.Objects
{
	//
	// FeedStatus enumerator
	// 
	public enum FeedStatus
	{
		/// <summary>
		/// Undefined is -1 so it differs from the zero default of the enum; a new Feed starts
		/// Undefined, not Idle.
		/// </summary>
		Undefined	 = -1,		// The status isn't defined
		Idle         = 0,		// The feed has been parsed
		Parsing      = 1,		// The feed is in the parsing queue
		ErrorServer  = 2,		// The feed is unavailable
	}

    //
    // ParserErrorCode enumerator
    // 
    public enum ParserErrorCode
    {
        NoError = 0,                // No error
        URLEmpty = 1,               // URL invalid
        ErrorDownloading = 2,       // An error occured while getting xml content
        ErrorLoadingXml = 3,        // An error occured while parsing XML
        EntryUnknown = 4,           // Feed in unsupported format
    }
    
	//
	// Feed class
	//
	[Serializable()]
	public class Feed
	{
		#region Fields/Properties
		// Member variables
		private Int32 _ID;
		private String _Title;
		private String _Description;
		private String _Language;
		private String _Email;
		private String _Url;			// The feed URL
		private String _SiteUrl;
		/// <summary>
		/// Status and LastErrorCode are separate: Status says where the feed stands, LastErrorCode
		/// why the last parse failed.
		/// </summary>
		private FeedStatus _Status;			// From FeedStatus enumerator
		private String _FeedFormat;
		private String _FeedVersion;
		private DateTime _DateLastParsed;
		private Int32 _IdCategory;
		private NewsCollection _NewsList;
		// Debug
		private ParserErrorCode _LastErrorCode;
		private Int32 _TotalErrors;
		#endregion

        #region CTOR methods
		//
		// Default Constructor
		//
		public Feed()
			: this( "")
		{

		}

		//
		// Main Constructor
		//
		public Feed( String feedUrl)
		{
			// ID 0 means the feed has no assigned ID yet; FeedCollection.Add keys it as "0".
			ID =			0;
			Title =			"";
			Url =			feedUrl;
			Description =	"";
			Language =		"";
			Email =			"";
			// SiteUrl is the only string not set here, so it stays null until assigned.
			Status =		FeedStatus.Undefined;
			FeedFormat =	"";
			FeedVersion =	"";
			// DateTime.MinValue marks a feed that has never been parsed.
			DateLastParsed = DateTime.MinValue;
			IdCategory =	0;
			NewsList =		new NewsCollection();
			LastErrorCode = ParserErrorCode.NoError;
			TotalErrors =	0;
		}
        #endregion

        #region Public Properties

        public Int32 ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public String Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        public String Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        public String Language
        {
            get { return _Language; }
            set { _Language = value; }
        }

        public String Email
        {
            get { return _Email; }
            set { _Email = value; }
        }

        public String Url
        {
            get { return _Url; }
            set { _Url = value; }
        }

        public String SiteUrl
        {
            get { return _SiteUrl; }
            set { _SiteUrl = value; }
        }

        public FeedStatus Status
        {
            get { return _Status; }
            set { _Status = value; }
        }

        public String FeedFormat
        {
            get { return _FeedFormat; }
            set { _FeedFormat = value; }
        }

        public String FeedVersion
        {
            get { return _FeedVersion; }
            set { _FeedVersion = value; }
        }

        public DateTime DateLastParsed
        {
            get { return _DateLastParsed; }
            set { _DateLastParsed = value; }
        }

        public Int32 IdCategory
        {
            get { return _IdCategory; }
            set { _IdCategory = value; }
        }

        public NewsCollection NewsList
        {
            get { return _NewsList; }
            set { _NewsList = value; }
        }

        public ParserErrorCode LastErrorCode
        {
            get { return _LastErrorCode; }
            set { _LastErrorCode = value; }
        }

        public Int32 TotalErrors
        {
            get { return _TotalErrors; }
            set { _TotalErrors = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// The list shows the title, which is empty until the feed is parsed.
        /// </summary>
        public override string ToString()
        {
            return Title;
        } 
        #endregion
    }
}
