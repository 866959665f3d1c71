/*
 * Carries a feed search result, a FeedCollection plus an error code, and names four search kinds
 * in WebServiceFindFeedsType.
 */
using System;

namespace BeldeRia.NI3.Objects
{
    //
    // WebServiceFindFeedsType enumerator
    //
    public enum WebServiceFindFeedsType
    {
        LatestAdded = 1,
        SearchByKeyword = 2,
        LatestAddedSinceId = 3,
        MostPopular = 4
    }
    
    //
	// ResponseFindFeeds class
	//
	[Serializable()]
	public class ResponseFindFeeds
	{
		public FeedCollection FeedList;
		public WebServiceErrorCode ErrorCode;

		public ResponseFindFeeds()
		{
			// FeedList stays null until assigned.
			ErrorCode = WebServiceErrorCode.NoError;
		}
	}
}
