using System;

namespace BeldeRia.NI3.Objects
{
	//
	// ResponseCheckUpdate class
	//
	[Serializable()]
	public class ResponseCheckUpdate
	{
		public Boolean NewerVersionAvailable;
		public String Product;
		/// <summary>
		/// Version numbers are compared as strings, not as numbers.
		/// </summary>
		public String LatestVersion;
		public String FileDownloadUrl;		// Url of the install file
		public String WebDownloadPage;		// Web page
		public WebServiceErrorCode ErrorCode;

		public ResponseCheckUpdate()
		{
			// Only ErrorCode is set; the other fields stay null or false unless the service fills
			// them.
			ErrorCode = WebServiceErrorCode.NoError;
		}
	}

}
