/*
 * Holds the application's settings as one serializable object of public fields: fixed product
 * strings set by field initializers, and user options that the constructor resets to off, empty or
 * zero.
 */
using System;

namespace BeldeRia.NI3.Objects
{
	//
	// Our AppSettings object.
	// It also contains the PRODUCT_NAME, PRODUCT_TAG and APP_VERSION even if they don't have to change much.
	//
	[Serializable()]
	public class AppSettings
	{
		// General
		public string PRODUCT_NAME = "News Interceptor 3";
		public string PRODUCT_TAG = "NI3app";
        public string APP_VERSION = "3.0b9";
		public string APP_REGISTRY_PATH = @"Software\BeldeRia Technologies\News Interceptor 3";
		public string MY_RSSCACHE_URL = "my.rsscache.com";
        public string CMDLINE_HIDDEN = "/hidden";
      	public string FILE_DEBUG = @"debug.txt";
		/// <summary>
		/// The French and English values come in pairs, here and for the config files below; this
		/// class holds both and chooses neither.
		/// </summary>
		public string URL_REDIRECT_DONATE_FR = @"http://www.feedreader-app.example/pageRedirect.aspx?k=donate&l=fr";
		public string URL_REDIRECT_DONATE_EN = @"http://www.feedreader-app.example/pageRedirect.aspx?k=donate&l=en";
        public string FILE_CONFIG_FR = @"config_fr.nix";
        public string FILE_CONFIG_EN = @"config_en.nix";
        
        // Properties
		public bool EnableLogs;
		public bool UseProxy;
		public string ProxyAddress;
		/// <summary>
		/// The port is stored as a string, not a number, so no range check happens here and callers
		/// must parse it.
		/// </summary>
		public string ProxyPort;
		public string ProxyUser;
		public string ProxyPassword;
		public bool WorkOffline;
		public string Guid;
		public int LastFeedIdReceived;
        public int NewsListMaxItems;
        public bool SaveLogsToFile;
        public bool FirstTimeRun;
        
        //
		// Initialization
		//
		public AppSettings()
		{
			// Every option starts off, empty or zero, including NewsListMaxItems and FirstTimeRun.
			EnableLogs = false;
			UseProxy = false;
			ProxyAddress = "";
			ProxyPort = "";
			ProxyUser = "";
			ProxyPassword = "";
			WorkOffline = false;
			Guid = "";
			LastFeedIdReceived = 0;
		    NewsListMaxItems = 0;
            SaveLogsToFile = false;
            FirstTimeRun = false;
		}
	}
}
