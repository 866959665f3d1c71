/*
 * Holds one news item read from a feed: its text, link, dates, author, topic and the ID of the
 * feed it belongs to, plus an IsNew flag. NewsCollection stores these keyed by ID and lists them
 * by Title.
 */
using System;

namespace BeldeRia.NI3.Objects
{
	//
	// News class
	//
	[Serializable()]
	public class News
	{
		private Int32 _ID;
		private String _Title;
		private String _Link;
		private DateTime _DateReceived;		//DateAdded
		/// <summary>
		/// Links the item to a Feed by that feed's ID; nothing here checks that such a feed exists.
		/// </summary>
		private Int32 _IdFeed;				//FeedID
		private Boolean _IsNew;
		private String _Content;
		private String _Summary;
		private DateTime _DatePublished;	//DateCreated
		private String _Topic;				//CategoryName
		private String _Author;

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

		public String Link
		{
			get { return _Link; }
			set { _Link = value; }
		}

		public DateTime DateReceived
		{
			get { return _DateReceived; }
			set { _DateReceived = value; }
		}

		public Int32 IdFeed
		{
			get { return _IdFeed; }
			set { _IdFeed = value; }
		}

		public Boolean IsNew
		{
			get { return _IsNew; }
			set { _IsNew = value; }
		}

		public String Content
		{
			get { return _Content; }
			set { _Content = value; }
		}

		public String Summary
		{
			get { return _Summary; }
			set { _Summary = value; }
		}

		public DateTime DatePublished
		{
			get { return _DatePublished; }
			set { _DatePublished = value; }
		}

		public String Topic
		{
			get { return _Topic; }
			set { _Topic = value; }
		}

		public String Author
		{
			get { return _Author; }
			set { _Author = value; }
		}

		/// <summary>
		/// Strings start empty and dates at DateTime.MinValue, so a fresh item has no null fields.
		/// </summary>
		public News()
		{
			ID =				0;
			Title =				"";
			Link =				"";
            DateReceived =      DateTime.MinValue;
			IdFeed =			0;
			// A freshly built item has IsNew false.
			IsNew =				false;
			Content =			"";
			Summary =			"";
			DatePublished =		DateTime.MinValue;
			Topic =				"";
			Author =			"";
		}

		public override string ToString()
		{
			return Title;
		}
	}
}
