using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using BeldeRia.NI3.Objects;

namespace BeldeRia.NI3.Client
{
	/// <summary>
	/// Manager for asynchronously parsing Parser objects and firing events.
	/// </summary>
	public class ParserManager
	{
		/// <summary>
		/// This is a Windows Forms timer, so ticks run on the UI thread. Completions arrive on
		/// thread-pool threads.
		/// </summary>
		private Timer tmrParse;
		private readonly object _CurrentNumberThreadsLock = new object();
		private int _CurrentNumberThreadsVal;
		private readonly object _CurrentFeedListLock = new object();
		private FeedCollection _CurrentFeedListVal;
		
		public int MaxNumberThreads;
		public int TotalNewsFound;

        // error strings
        private string ERROR_RSSCACHE_ACCESSING = "Problem Accessing This Feed";
        private string ERROR_RSSCACHE_FORMAT = "Feed Format Is Not Supported";
        private string ERROR_RSSCACHE_SERVICE = "RSScache Service Error";

        /// <summary>
        /// Constructs a ParserManager object.
        /// </summary>
        public ParserManager()
		{
			tmrParse = new Timer();
			_CurrentNumberThreads = 0;
			_CurrentFeedList = new FeedCollection();
		}

		/// <summary>
		/// Multi-threading access to the _CurrentNumberThreadsVal variable.
		/// </summary>
		private int _CurrentNumberThreads
		{
			get
			{
				int aux;
				// this makes sure only one thread will access the _CurrentNumberThreadsVal variable
				lock(_CurrentNumberThreadsLock)
				{
					aux = _CurrentNumberThreadsVal;
				}

				return aux;
			}
			set
			{
				// this makes sure only one thread will access the _CurrentNumberThreadsVal variable
				lock(_CurrentNumberThreadsLock)
				{
					_CurrentNumberThreadsVal = value;
				}
			}
		}

		/// <summary>
		/// Multi-threading access to the _CurrentFeedListVal variable.
		/// </summary>
		private FeedCollection _CurrentFeedList
		{
			get
			{
				FeedCollection aux;
				// this makes sure only one thread will access the _CurrentFeedListVal variable
				lock(_CurrentFeedListLock)
				{
					aux = _CurrentFeedListVal;
				}

				return aux;
			}
			set
			{
				// this makes sure only one thread will access the _CurrentFeedListVal variable
				lock(_CurrentFeedListLock)
				{
					_CurrentFeedListVal = value;
				}
			}
		}

		// events //

		/// <summary>
		/// Fires when a new feed has started being parsed.
		/// </summary>
		public event FeedStartedEventHandler FeedStarted;

		/// <summary>
		/// Fires when a new feed has been parsed and still has not started a new one.
		/// </summary>
		public event FeedParsedEventHandler FeedParsed;

		/// <summary>
		/// Fires when the ParserManager has completed the feeds parsing.
		/// </summary>
		public event ManagerCompletedEventHandler ManagerCompleted;

		/// <summary>
		/// Handles the Tick event to start new Parser objects when needed.
		/// </summary>
		private void tmrParse_Tick(object sender, System.EventArgs e)
		{
			Parser parser = null;
			Feed feed = null;

			// At most MaxNumberThreads parses are in flight. Only this tick adds to the count, so
			// the read and the atomic increment need no common lock.
			if (_CurrentFeedList.Count > 0 && _CurrentNumberThreads < MaxNumberThreads)
			{
				System.Threading.Interlocked.Increment(ref _CurrentNumberThreadsVal);
			
				feed = _CurrentFeedList[0];
				// FeedStarted must have a subscriber, or this throws on the UI thread.
				FeedStarted(true, feed);
				Logic.AddDebugLog("Parsing feed url " + feed.Url, "ParserManager", LogType.Debug);
				_CurrentFeedList.Remove(0);

                // parse
                parser = new Parser();
                // Every feed is fetched through the caching relay. The completion handler removes
                // the relay prefix to find the subscribed feed again.
                parser.Url = Helper.UrlWithMyRssCache(feed.Url);
                parser.GetContentCompleted += new GetContentEventHandler(CompleteParseFeed);
                parser.BeginGetContent();
            }
        }

        /// <summary>
        /// Handles the GetContentCompleted event of the Parser class.
        /// </summary>
		private void CompleteParseFeed(bool callSuccess, ResponseParserGetContent response)
		{
			News news;
			Feed tempFeed = null;
			Feed feed;
            bool noErrors = true;

            // update
            tempFeed = Logic.GetFeed(Helper.UrlWithoutMyRssCache(response.Parser.Url), NewsListView.Latest);
            // A feed that left the list while it was parsed has nothing to update; its parse
            // still ends below.
            if (tempFeed != null)
            {
                tempFeed.DateLastParsed = DateTime.Now;

                feed = response.Parser.Feed;
				if (callSuccess && feed != null && response.Parser.LastErrorCode == ParserErrorCode.NoError)
				{
					// Items are processed from last to first, so the first item in the feed is added
					// last.
					for (int i=feed.NewsList.Count-1; i>-1; i--)
					{
						// verify properties
						news = feed.NewsList[i];

                        // abort if we get error strings
                        if (news.Title == ERROR_RSSCACHE_ACCESSING)
                        {
                            tempFeed.LastErrorCode = ParserErrorCode.ErrorDownloading;
                            noErrors = false;
                            break;
                        }
                        else if (news.Title == ERROR_RSSCACHE_FORMAT)
                        {
                            tempFeed.LastErrorCode = ParserErrorCode.EntryUnknown;
                            noErrors = false;
                            break;
                        }
                        else if (news.Title == ERROR_RSSCACHE_SERVICE)
                        {
                            tempFeed.LastErrorCode = ParserErrorCode.ErrorDownloading;
                            noErrors = false;
                            break;
                        }

						// save news
						news.IdFeed = tempFeed.ID;
						news = Logic.AddNews(news, NewsListView.Latest);

						tempFeed.NewsList.Add(news);
						// The list is trimmed after each added item, so it never grows past
						// NewsListMaxItems during a parse.
						Logic.VerifyNewsListLength(NewsListView.Latest, Logic.Settings.NewsListMaxItems);
					
						System.Threading.Interlocked.Increment(ref TotalNewsFound);
                        noErrors = true;
					}
				}
				else
				{
					// save last error code
					tempFeed.LastErrorCode = response.Parser.LastErrorCode;
                    noErrors = false;
                }

                // An empty feed with no errors is still treated as success, and feed info is copied
                // from it.
                if (noErrors)
                {
                    // save feed info if some are not saved yet
                    tempFeed.SiteUrl = feed.SiteUrl;
                    tempFeed.Language = feed.Language;
                    tempFeed.Description = feed.Description;
                    tempFeed.Email = feed.Email;

                    // status
                    tempFeed.Status = FeedStatus.Idle;
                    tempFeed.LastErrorCode = ParserErrorCode.NoError;
                    tempFeed.TotalErrors = 0;
                }
                else
                {
                    // status
                    tempFeed.Status = FeedStatus.ErrorServer;
                    tempFeed.TotalErrors++;
                }

				FeedParsed(noErrors, tempFeed);
            }
			Logic.AddDebugLog("Parsing done url " + response.Parser.Url, "ParserManager", LogType.Debug);
			// The decrement must come before the completion check, or the last finishing parse
			// would never see zero. It is atomic, so only one finishing parse sees zero.
			if (System.Threading.Interlocked.Decrement(ref _CurrentNumberThreadsVal) == 0 && _CurrentFeedList.Count == 0)
			{
				// The timer is disabled from a thread-pool thread, and ManagerCompleted must have
				// a subscriber.
				tmrParse.Enabled = false;
				ManagerCompleted(true);
			}
		}

		/// <summary>
		/// Asynchronously parses a FeedList.
		/// </summary>
		public void StartParsingFeeds()
		{
			TotalNewsFound = 0;
			tmrParse.Enabled = true;
			tmrParse.Interval = 500;
			// The handler is taken off first, so calling this again does not add a second one.
			tmrParse.Tick -= new EventHandler(tmrParse_Tick);
			tmrParse.Tick += new EventHandler(tmrParse_Tick);

			Logic.AddDebugLog("Tick", "ParserManager", LogType.Debug);
		}

		/// <summary>
		/// Adds a list of feeds to the current list of feeds being parsed.
		/// </summary>
		/// <param name="feedList">List of feeds to be added.</param>
		public void AddFeedList(FeedCollection feedList)
		{
			for (int i=0; i<feedList.Count; i++)
			{
				_CurrentFeedList.Add(feedList[i]);
			}
		}
	}
}
