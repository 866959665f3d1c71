/*
 * Connects a news-feed reader to a chat client that loads it through COM, and reports results as
 * toast pop-ups. The host calls Initialize, which sets product settings, loads saved settings and
 * starts four Windows Forms timers; Uninitialize stops them and saves settings back. Feed
 * refreshes run through the parser manager, whose completion renders all news to an HTML file and
 * stores the count of items found. A 10-second timer turns that count, or a pending newer-version
 * notice from the web-service check, into a toast. Toasts and renames reach other windows as
 * registered window messages broadcast with pointers to pinned memory, and typed chat commands are
 * routed in ParseCommand.
 */
using System;
using Microsoft.VisualBasic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BeldeRia.NI3.Objects;
namespace BeldeRia.NI3.Plugin.MsgPlus
{
	/// <summary>
	/// Groups integer and string codes with two helpers that broadcast requests to every top-level
	/// window; both helpers are static and share no state.
	/// </summary>
	public sealed class MPPluginConst
	{
		
		public const int nCCNotify = 18;
		
		public const int nCCColor = 3;
		
		public const int nCCBold = 2;
		
		public const int nCCItalic = 5;
		
		public const int nCCUnderline = 31;
		
		public const int nCCStrikeout = 6;
		
		public const int nCCReset = 15;
		
		public const int nCCNoIcon = 8;
		
		public const string sCCMeStart = "«I ";
		
		public const string sCCMeEnd = "»";
		
		[DllImport("user32", EntryPoint = "RegisterWindowMessageA", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true)]
		private static extern int RegisterWindowMessage([MarshalAs(UnmanagedType.LPStr)] string lpString);
		
		[DllImport("user32", EntryPoint = "SendMessageA", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true)]
		private static extern int SendMessage(int hWnd, int nMsg, int wParam, int lParam);
		
		public const string sMessengerServiceName = ".NET Messenger Service";
		
		public const string sMessengerServiceID = "{9b017612-c9f1-11d2-8d9f-0000f875c541}";
		
		/// <summary>
		/// Five 32-bit fields, in declaration order, sent as one block; each text field holds the
		/// address of a pinned string's first character, or 0 when that string is empty.
		/// </summary>
		private struct MPL_TOAST_INFO
		{
			public int sTitle;
			public int sMessage;
			public int sProgram;
			public int sSoundFile;
			public int nReserved;
		}
		
		/// <summary>
		/// The Win32 broadcast handle, so SendMessage delivers to every top-level window rather
		/// than one target.
		/// </summary>
		private const int HWND_BROADCAST = 65535;
		
		/// <summary>
		/// Pins each non-empty string and stores its address in the struct, pins a boxed copy of
		/// the struct, and broadcasts its address. SendMessage does not return until the receivers
		/// have handled the message, so the handles are freed only after every reader is done. A
		/// null argument throws at its Length check, and the method returns true whatever the
		/// receivers do.
		/// </summary>
		public static bool DisplayToast(string sMessage, string sTitle, string sProgram, bool bPlaySound)
		{
			// A 300-character message is cut to its first 255 characters here, before it is
			// pinned.
			if (sMessage.Length > 255)
			{
				sMessage = sMessage.Substring(0, 255);
			}
			
			MPPluginConst.MPL_TOAST_INFO oToastInfo = default(MPPluginConst.MPL_TOAST_INFO);
			System.Runtime.InteropServices.GCHandle hHandleMsgPtr = default(System.Runtime.InteropServices.GCHandle);
			System.Runtime.InteropServices.GCHandle hHandleTitlePtr = default(System.Runtime.InteropServices.GCHandle);
			System.Runtime.InteropServices.GCHandle hHandleToastInfoPtr = default(System.Runtime.InteropServices.GCHandle);
			int nMsgID;
			
			System.Runtime.InteropServices.GCHandle hHandleProgramPtr = default(System.Runtime.InteropServices.GCHandle);
			if (sTitle.Length < 1)
			{
				oToastInfo.sTitle = 0;
			}
			else
			{
				hHandleTitlePtr = System.Runtime.InteropServices.GCHandle.Alloc(sTitle, System.Runtime.InteropServices.GCHandleType.Pinned);
				oToastInfo.sTitle = hHandleTitlePtr.AddrOfPinnedObject().ToInt32();
			}
			if (sProgram.Length < 1)
			{
				oToastInfo.sProgram = 0;
			}
			else
			{
				hHandleProgramPtr = System.Runtime.InteropServices.GCHandle.Alloc(sProgram, System.Runtime.InteropServices.GCHandleType.Pinned);
				oToastInfo.sProgram = hHandleProgramPtr.AddrOfPinnedObject().ToInt32();
			}
			if (sMessage.Length < 1)
			{
				oToastInfo.sMessage = 0;
			}
			else
			{
				hHandleMsgPtr = System.Runtime.InteropServices.GCHandle.Alloc(sMessage, System.Runtime.InteropServices.GCHandleType.Pinned);
				oToastInfo.sMessage = hHandleMsgPtr.AddrOfPinnedObject().ToInt32();
			}
			// The sound field carries -1 when bPlaySound is set and 0 otherwise.
			if (bPlaySound)
			{
				oToastInfo.sSoundFile =  - 1;
			}
			else
			{
				oToastInfo.sSoundFile = 0;
			}
			// RegisterWindowMessage returns the same id for the same string in every process,
			// which is how sender and receivers agree on the message number.
			nMsgID = RegisterWindowMessage("MessengerPlus_DisplayToast");
			// The struct is filled in before this line because Alloc boxes a copy, so later
			// changes to oToastInfo would not reach the pinned block.
			hHandleToastInfoPtr = System.Runtime.InteropServices.GCHandle.Alloc(oToastInfo, System.Runtime.InteropServices.GCHandleType.Pinned);
			SendMessage(HWND_BROADCAST, nMsgID, hHandleToastInfoPtr.AddrOfPinnedObject().ToInt32(), 1);
			// A nonzero field marks a handle that was allocated, so only those handles are freed;
			// freeing an unallocated GCHandle would throw.
			if (oToastInfo.sTitle != 0)
			{
				hHandleTitlePtr.Free();
			}
			if (oToastInfo.sProgram != 0)
			{
				hHandleProgramPtr.Free();
			}
			if (oToastInfo.sMessage != 0)
			{
				hHandleMsgPtr.Free();
			}
			hHandleToastInfoPtr.Free();
			return true;
		}
		
		/// <summary>
		/// Broadcasts the pinned name the same way as DisplayToast and returns true only when
		/// SendMessage yields a nonzero result.
		/// </summary>
		public static bool SetNewName(string sName)
		{
			System.Runtime.InteropServices.GCHandle hHandleNamePtr;
			int nMsgID;
			int nRetValue;
			hHandleNamePtr = System.Runtime.InteropServices.GCHandle.Alloc(sName, System.Runtime.InteropServices.GCHandleType.Pinned);
			nMsgID = RegisterWindowMessage("MessengerPlus_SetName");
			nRetValue = SendMessage(HWND_BROADCAST, nMsgID, hHandleNamePtr.AddrOfPinnedObject().ToInt32(), 1);
			hHandleNamePtr.Free();
			return nRetValue != 0;
		}
	}
	/// <summary>
	/// The Guid attribute repeats ClassId, so the two values have to be changed together.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None), Guid("D18515D1-3E31-4518-B1F2-636D90A6E770"), Microsoft.VisualBasic.ComClass(Plugin.ClassId, Plugin.InterfaceId, Plugin.EventsId)]
	public class Plugin : Plugin._Plugin
	{
		
		#region "COM GUIDs"
		// These  GUIDs provide the COM identity for this class 
		// and its COM interfaces. If you change them, existing 
		// clients will no longer be able to access the class.
		public const string ClassId = "D18515D1-3E31-4518-B1F2-636D90A6E770";
		
		public const string InterfaceId = "C1300562-E28E-4612-93B4-E47148E4C08E";
		
		public const string EventsId = "95A12F2C-16C6-4a0c-AE88-95E084E59767";
		#endregion
		
		
		public Plugin()
		{
			_ParserManager = new BeldeRia.NI3.Client.ParserManager();
			_WebService = new BeldeRia.NI3.Client.WebServicesLogic();
		}
		
		private int _PublicVersion;
		
		private BeldeRia.NI3.Client.ParserManager __ParserManager;
		
		/// <summary>
		/// Assigning this property moves the three parser event handlers from the old manager to
		/// the new one, so no stale manager keeps calling this plugin.
		/// </summary>
		private BeldeRia.NI3.Client.ParserManager _ParserManager
		{
			get
			{
				return __ParserManager;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				if (__ParserManager != null)
				{
					__ParserManager.ManagerCompleted -= new BeldeRia.NI3.Client.ManagerCompletedEventHandler(_ParserManager_ManagerCompleted);
					__ParserManager.FeedParsed -= new BeldeRia.NI3.Client.FeedParsedEventHandler(_ParserManager_FeedParsed);
					__ParserManager.FeedStarted -= new BeldeRia.NI3.Client.FeedStartedEventHandler(_ParserManager_FeedStarted);
				}
				__ParserManager = value;
				if (__ParserManager != null)
				{
					__ParserManager.ManagerCompleted += new BeldeRia.NI3.Client.ManagerCompletedEventHandler(_ParserManager_ManagerCompleted);
					__ParserManager.FeedParsed += new BeldeRia.NI3.Client.FeedParsedEventHandler(_ParserManager_FeedParsed);
					__ParserManager.FeedStarted += new BeldeRia.NI3.Client.FeedStartedEventHandler(_ParserManager_FeedStarted);
				}
			}
		}
		
		/// <summary>
		/// Count of news found by the last finished refresh; the toast check shows it and resets it
		/// to 0, and the next completion overwrites it.
		/// </summary>
		private int _TotalNewsAdded;
		
		private BeldeRia.NI3.Objects.ResponseCheckUpdate _ResponseCheckUpdate;
		
		/// <summary>
		/// 0 means no newer version is known, 1 means one was found and not yet shown, 2 means its
		/// toast was shown; only state 0 lets a new update query go out.
		/// </summary>
		private int _NewPluginVersionAvailable;
		
		private BeldeRia.NI3.Client.WebServicesLogic __WebService;
		
		/// <summary>
		/// Same detach-then-attach pattern as _ParserManager, for the update-check completion
		/// event.
		/// </summary>
		private BeldeRia.NI3.Client.WebServicesLogic _WebService
		{
			get
			{
				return __WebService;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				if (__WebService != null)
				{
					__WebService.CheckUpdateCompleted -= new BeldeRia.NI3.Client.CheckUpdateEventHandler(_WebService_CheckUpdateCompleted);
				}
				__WebService = value;
				if (__WebService != null)
				{
					__WebService.CheckUpdateCompleted += new BeldeRia.NI3.Client.CheckUpdateEventHandler(_WebService_CheckUpdateCompleted);
				}
			}
		}
		
		/// <summary>
		/// The product fields are assigned before the debug log line and the two settings loads
		/// that follow them. Windows Forms timers tick on the thread that runs the message loop, so
		/// the handlers below do not run concurrently with each other.
		/// </summary>
		private void PluginInitialize()
		{
			_TotalNewsAdded = 0;
			_NewPluginVersionAvailable = 0;
			BeldeRia.NI3.Client.Logic.Settings.PRODUCT_NAME = "News Interceptor 3 Plugin for MsgPlus";
			BeldeRia.NI3.Client.Logic.Settings.PRODUCT_TAG = "NI3PMP";
			BeldeRia.NI3.Client.Logic.Settings.APP_VERSION = "3.0b4";
			BeldeRia.NI3.Client.Logic.Settings.APP_REGISTRY_PATH = "Software\\BeldeRia Technologies\\News Interceptor 3 Plugin for MsgPlus";
			BeldeRia.NI3.Client.Logic.Settings.FILE_DEBUG = "NI3PluginMsgPlusDebug.txt";
			BeldeRia.NI3.Client.Logic.AddDebugLog("Starting up News Interceptor 3 Plugin for MsgPlus " + BeldeRia.NI3.Client.Logic.Settings.APP_VERSION, "Main", LogType.Debug);
			UILogic.LoadSettingsFromDisk();
			BeldeRia.NI3.Client.Logic.LoadSettingsFromDisk();
			// The parser is limited to a single worker thread.
			_ParserManager.MaxNumberThreads = 1;
			TimerVerifyToDisplayToast = new System.Windows.Forms.Timer();
			TimerVerifyToDisplayToast.Interval = 10000;
			TimerVerifyToDisplayToast.Start();
			TimerRefreshFeeds = new System.Windows.Forms.Timer();
			// The setting is in minutes: 30 gives 1,800,000 ms. The checked product throws
			// OverflowException above 35,791 minutes, and a Windows Forms timer rejects an
			// interval below 1.
			TimerRefreshFeeds.Interval = checked(UILogic.Settings.FeedRefreshTimeInterval * 60000);
			TimerRefreshFeeds.Start();
			TimerCheckUpdate = new System.Windows.Forms.Timer();
			// 3,600,000 ms is one hour between update checks.
			TimerCheckUpdate.Interval = 3600000;
			TimerCheckUpdate.Start();
			TimerVerifyPreferencesChanged = new System.Windows.Forms.Timer();
			// Preferences are polled once a second, since the preferences window only raises a
			// flag.
			TimerVerifyPreferencesChanged.Interval = 1000;
			TimerVerifyPreferencesChanged.Start();
			UILogic.SetCurrentLanguage(UILogic.Settings.Language);
			// The first-run import comes after the language is set, because FirstTimeRun picks its
			// config file by language.
			if (BeldeRia.NI3.Client.Logic.Settings.FirstTimeRun)
			{
				FirstTimeRun();
			}
			if (UILogic.Settings.RefreshFeedsOnStartup & !BeldeRia.NI3.Client.Logic.Settings.WorkOffline)
			{
				StartRefreshAllFeeds();
			}
			if (UILogic.Settings.AutoCheckUpdate & !BeldeRia.NI3.Client.Logic.Settings.WorkOffline)
			{
				CheckPluginUpdate();
			}
		}
		
		private System.Windows.Forms.Timer _TimerVerifyToDisplayToast;
		
		private System.Windows.Forms.Timer TimerVerifyToDisplayToast
		{
			get
			{
				return _TimerVerifyToDisplayToast;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				if (_TimerVerifyToDisplayToast != null)
				{
					_TimerVerifyToDisplayToast.Tick -= new EventHandler(TimerVerifyToDisplayToast_Tick);
				}
				_TimerVerifyToDisplayToast = value;
				if (_TimerVerifyToDisplayToast != null)
				{
					_TimerVerifyToDisplayToast.Tick += new EventHandler(TimerVerifyToDisplayToast_Tick);
				}
			}
		}
		
		private System.Windows.Forms.Timer _TimerRefreshFeeds;
		
		private System.Windows.Forms.Timer TimerRefreshFeeds
		{
			get
			{
				return _TimerRefreshFeeds;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				if (_TimerRefreshFeeds != null)
				{
					_TimerRefreshFeeds.Tick -= new EventHandler(TimerRefreshFeeds_Tick);
				}
				_TimerRefreshFeeds = value;
				if (_TimerRefreshFeeds != null)
				{
					_TimerRefreshFeeds.Tick += new EventHandler(TimerRefreshFeeds_Tick);
				}
			}
		}
		
		private System.Windows.Forms.Timer _TimerCheckUpdate;
		
		private System.Windows.Forms.Timer TimerCheckUpdate
		{
			get
			{
				return _TimerCheckUpdate;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				if (_TimerCheckUpdate != null)
				{
					_TimerCheckUpdate.Tick -= new EventHandler(TimerCheckUpdate_Tick);
				}
				_TimerCheckUpdate = value;
				if (_TimerCheckUpdate != null)
				{
					_TimerCheckUpdate.Tick += new EventHandler(TimerCheckUpdate_Tick);
				}
			}
		}
		private MessengerAPI.MessengerClass _oMessenger;
		
		private MessengerAPI.MessengerClass oMessenger
		{
			get
			{
				return _oMessenger;
			}
		}
		private System.Windows.Forms.Timer _TimerVerifyPreferencesChanged;
		
		private System.Windows.Forms.Timer TimerVerifyPreferencesChanged
		{
			get
			{
				return _TimerVerifyPreferencesChanged;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				if (_TimerVerifyPreferencesChanged != null)
				{
					_TimerVerifyPreferencesChanged.Tick -= new EventHandler(TimerVerifyPreferencesChanged_Tick);
				}
				_TimerVerifyPreferencesChanged = value;
				if (_TimerVerifyPreferencesChanged != null)
				{
					_TimerVerifyPreferencesChanged.Tick += new EventHandler(TimerVerifyPreferencesChanged_Tick);
				}
			}
		}
		
		/// <summary>
		/// Does nothing when the Latest view has no feeds; otherwise queues every feed and starts
		/// parsing, with results arriving through ManagerCompleted.
		/// </summary>
		private void StartRefreshAllFeeds()
		{
			FeedCollection oFeedCollection = BeldeRia.NI3.Client.Logic.GetFeedList(NewsListView.Latest);
			if (oFeedCollection.Count > 0)
			{
				_ParserManager.AddFeedList(oFeedCollection);
				_ParserManager.StartParsingFeeds();
			}
		}
		
		private void CheckPluginUpdate()
		{
			// After a newer version has been found (state 1 or 2) no further queries are sent for
			// the rest of the session.
			if (_NewPluginVersionAvailable == 0)
			{
				_WebService.CheckUpdate(BeldeRia.NI3.Client.Logic.Settings.PRODUCT_TAG, BeldeRia.NI3.Client.Logic.Settings.APP_VERSION);
			}
		}
		
		private void ShowDisplayToast()
		{
			string sDefaultBrowserPath;
			string sDefaultBrowserExe = "";
			string sDefaultBrowserAfter = "";
			string sMsg;
			sDefaultBrowserPath = BeldeRia.NI3.Client.Helper.GetDefaultBrowserFilePath();
			if (sDefaultBrowserPath != "")
			{
				sDefaultBrowserExe = sDefaultBrowserPath + " \"";
				sDefaultBrowserAfter = "\"";
			}
			if (_TotalNewsAdded > 0 & UILogic.Settings.ShowPopupWindow)
			{
				// The <NEWS> placeholder in the localized text becomes the count, e.g. 5.
				sMsg = UILogic.Text.Show("toastNewsAdded").Replace("<NEWS>", _TotalNewsAdded.ToString());
				MPPluginConst.DisplayToast(sMsg, "News Interceptor 3 Plugin", sDefaultBrowserExe + "file:///" + HelperGetUserHTMLFilePath() + sDefaultBrowserAfter, true);
				_TotalNewsAdded = 0;
			}
			if (_NewPluginVersionAvailable == 1)
			{
				sMsg = UILogic.Text.Show("toastNewVersion");
				MPPluginConst.DisplayToast(sMsg, "News Interceptor 3 Plugin", sDefaultBrowserExe + _ResponseCheckUpdate.WebDownloadPage + sDefaultBrowserAfter, true);
				_NewPluginVersionAvailable = 2;
			}
		}
		
		/// <summary>
		/// French picks the French config file and every other language the English one. A failed
		/// import is only logged; the first-run flag is still cleared, so the import is not retried
		/// on later starts.
		/// </summary>
		private void FirstTimeRun()
		{
			string sFile;
			switch (UILogic.Settings.Language)
			{
				case AppLanguage.French:
					sFile = HelperGetPluginDir() + "\\" + BeldeRia.NI3.Client.Logic.Settings.FILE_CONFIG_FR;
					break;
				default:
					sFile = HelperGetPluginDir() + "\\" + BeldeRia.NI3.Client.Logic.Settings.FILE_CONFIG_EN;
					break;
			}
			if (!BeldeRia.NI3.Client.Logic.ImportFile(sFile))
			{
				BeldeRia.NI3.Client.Logic.AddDebugLog("Could not load first time config file.", "Logic", LogType.Error);
			}
			BeldeRia.NI3.Client.Logic.Settings.NewsListMaxItems = 100;
			BeldeRia.NI3.Client.Logic.Settings.FirstTimeRun = false;
		}
		
		/// <summary>
		/// Reads the directory from the registry; an empty value or any exception is logged and
		/// yields "", so callers then build paths such as "\xsl\rss2_en.xsl".
		/// </summary>
		private string HelperGetPluginDir()
		{
			string sPluginPath = "";
			try
			{
				sPluginPath = BeldeRia.NI3.Client.Logic.LoadKeyFromRegistry("", "");
				if (sPluginPath == "")
				{
					throw (new Exception("Plugin dir is not accessible"));
				}
			}
			catch (Exception exp)
			{
				BeldeRia.NI3.Client.Logic.AddDebugLog("Error while trying to get the plugin directory from registry: " + exp.Message, "Main", LogType.Error);
			}
			return sPluginPath;
		}
		
		private string HelperGetUserHTMLFilePath()
		{
			// The application data path is joined without a separator, so it must already end in
			// one.
			string sUserApp = BeldeRia.NI3.Client.Helper.GetUserApplicationDataPath() + "BeldeRia Technologies\\" + BeldeRia.NI3.Client.Logic.Settings.PRODUCT_NAME + "\\";
			// The folder is made here too, since the first session writes the page before any save.
			System.IO.Directory.CreateDirectory(sUserApp);
			return sUserApp + "news.html";
		}
		
		/// <summary>
		/// Picks the French or English stylesheet to match the UI language and renders all stored
		/// news into the per-user news.html that toasts and /xni3news open.
		/// </summary>
		private void SaveNewsToRSS()
		{
			string sXSLFilePath = HelperGetPluginDir() + "\\xsl\\";
			if (UILogic.Settings.Language == AppLanguage.French)
			{
				sXSLFilePath = sXSLFilePath + "rss2_fr.xsl";
			}
			else
			{
				sXSLFilePath = sXSLFilePath + "rss2_en.xsl";
			}
			BeldeRia.NI3.Client.Logic.SaveAllNewsToHtml(sXSLFilePath, HelperGetUserHTMLFilePath());
		}
		
		private void _ParserManager_FeedStarted(bool callSuccess, Feed feed)
		{
		}
		
		private void _ParserManager_FeedParsed(bool callSuccess, Feed feed)
		{
		}
		
		/// <summary>
		/// The page is regenerated before the count is stored, so the file a news toast opens
		/// already holds the parsed items.
		/// </summary>
		private void _ParserManager_ManagerCompleted(bool callSuccess)
		{
			SaveNewsToRSS();
			_TotalNewsAdded = _ParserManager.TotalNewsFound;
		}
		
		private void TimerVerifyToDisplayToast_Tick(object sender, EventArgs e)
		{
			ShowDisplayToast();
		}
		
		private void TimerRefreshFeeds_Tick(object sender, EventArgs e)
		{
			StartRefreshAllFeeds();
		}
		
		private void TimerCheckUpdate_Tick(object sender, EventArgs e)
		{
			if (UILogic.Settings.AutoCheckUpdate)
			{
				CheckPluginUpdate();
			}
		}
		
		/// <summary>
		/// When the flag is set, the new refresh interval is applied, a refresh starts at once, and
		/// the flag is cleared so this runs once per change.
		/// </summary>
		private void TimerVerifyPreferencesChanged_Tick(object sender, EventArgs e)
		{
			if (UILogic.Settings.PreferencesHaveChanged)
			{
				TimerRefreshFeeds.Interval = checked(UILogic.Settings.FeedRefreshTimeInterval * 60000);
				StartRefreshAllFeeds();
				UILogic.Settings.PreferencesHaveChanged = false;
			}
		}
		
		/// <summary>
		/// Only a successful call with no error code that reports a newer version stores the
		/// response, whose WebDownloadPage the toast later opens, and moves the update state to 1.
		/// </summary>
		private void _WebService_CheckUpdateCompleted(bool callSuccess, ResponseCheckUpdate response)
		{
			if (callSuccess == false | response.ErrorCode != WebServiceErrorCode.NoError)
			{
				BeldeRia.NI3.Client.Logic.AddDebugLog("Error while trying to check for new version updates", "Main", LogType.Error);
			}
			else
			{
				if (response.NewerVersionAvailable)
				{
					_ResponseCheckUpdate = response;
					BeldeRia.NI3.Client.Logic.AddDebugLog("Newer version of application is available for download.", "Main", LogType.Debug);
					_NewPluginVersionAvailable = 1;
				}
			}
		}
		
		/// <summary>
		/// Stores the host version, which ParseCommand checks before refreshing, and the messenger
		/// object, then runs the full startup; it always returns true.
		/// </summary>
		public bool Initialize(int nVersion, string sUserEmail, MessengerAPI.MessengerClass oMessenger)
		{
			_PublicVersion = nVersion;
			_oMessenger = oMessenger;
			PluginInitialize();
			return true;
		}
		
		public object Uninitialize()
		{
			// Initialize makes new timers, so these only stop.
			TimerVerifyToDisplayToast.Stop();
			TimerRefreshFeeds.Stop();
			TimerCheckUpdate.Stop();
			TimerVerifyPreferencesChanged.Stop();
			// Windows close before settings are saved, then the client's news state is cleared.
			UILogic.CloseAllChildWindows();
			UILogic.SaveSettingsToDisk();
			BeldeRia.NI3.Client.Logic.SaveSettingsToDisk();
			BeldeRia.NI3.Client.Logic.Clear();
			return null;
		}
		
		public object Configure()
		{
			UILogic.OpenPreferencesWindow();
			return null;
		}
		
		/// <summary>
		/// The command count of 4 must match the indices 1 to 4 answered by GetPublishCommandInfo.
		/// </summary>
		public bool GetPublishInfo(ref string sPluginName, ref int nCommandCount, ref int nTagCount)
		{
			sPluginName = "News Interceptor 3 Plugin for Messenger Plus!";
			nCommandCount = 4;
			nTagCount = 0;
			return true;
		}
		
		/// <summary>
		/// Indices outside 1 to 4 leave the ref arguments as they came in, and sHelp is never set.
		/// </summary>
		public object GetPublishCommandInfo(int nCommandIdx, ref string sName, ref string sValue, ref string sHelp)
		{
			if (nCommandIdx == 1)
			{
				sName = UILogic.Text.Show("plugCommandRefresh");
				sValue = "xNI3refresh";
			}
			else if (nCommandIdx == 2)
			{
				sName = UILogic.Text.Show("plugCommandPref");
				sValue = "xNI3pref";
			}
			else if (nCommandIdx == 3)
			{
				sName = UILogic.Text.Show("plugCommandAdd");
				sValue = "xNI3add";
			}
			else if (nCommandIdx == 4)
			{
				sName = UILogic.Text.Show("plugCommandNews");
				sValue = "xNI3news";
			}
			return null;
		}
		
		/// <summary>
		/// Commands are matched after lowercasing, so the published value xNI3refresh typed as
		/// /xNI3refresh matches "/xni3refresh". Any matched command returns true even when its
		/// action is skipped, as /xni3refresh is below host version 3; anything else returns false.
		/// </summary>
		public bool ParseCommand(string sCommand, string sCommandArg, object oConversationWnd, ref string sResult)
		{
			sResult = "";
			bool bIsMyCommand = true;
			if (string.Compare(Strings.LCase(sCommand), "/xni3refresh") == 0)
			{
				if (_PublicVersion >= 3)
				{
					StartRefreshAllFeeds();
				}
			}
			else if (string.Compare(Strings.LCase(sCommand), "/xni3pref") == 0)
			{
				Configure();
			}
			else if (string.Compare(Strings.LCase(sCommand), "/xni3add") == 0)
			{
				UILogic.OpenFeedWindow();
			}
			else if (string.Compare(Strings.LCase(sCommand), "/xni3news") == 0)
			{
				// The page is regenerated before it is opened so it shows the latest stored news.
				SaveNewsToRSS();
				BeldeRia.NI3.Client.Helper.BrowserDefaultOpenUrl("file:///" + HelperGetUserHTMLFilePath());
			}
			else
			{
				bIsMyCommand = false;
			}
			return bIsMyCommand;
		}
		
		/// <summary>
		/// Always returns false and leaves sTextToSend unchanged.
		/// </summary>
		public bool ReceiveNotify(string sNotifyCode, string sText, string sContactName, object oConversationWnd, ref string sTextToSend)
		{
			return false;
		}
		
		private void oMessenger_OnSignin(int hr)
		{
			if (hr == 0)
			{
			}
		}
		
		private void oMessenger_OnSignout()
		{
		}
		/// <summary>
		/// The Guid must equal InterfaceId, and the DispId numbers fix each member's dispatch id
		/// for late-bound COM callers, so members should not be renumbered.
		/// </summary>
		[Guid("C1300562-E28E-4612-93B4-E47148E4C08E")]
		public interface _Plugin
		{
			
			[DispId(1)]
			bool Initialize(int nVersion, string sUserEmail, MessengerAPI.MessengerClass oMessenger);
			[DispId(2)]
			object Uninitialize();
			[DispId(3)]
			object Configure();
			[DispId(4)]
			bool GetPublishInfo(ref string sPluginName, ref int nCommandCount, ref int nTagCount);
			[DispId(5)]
			object GetPublishCommandInfo(int nCommandIdx, ref string sName, ref string sValue, ref string sHelp);
			[DispId(6)]
			bool ParseCommand(string sCommand, string sCommandArg, object oConversationWnd, ref string sResult);
			[DispId(7)]
			bool ReceiveNotify(string sNotifyCode, string sText, string sContactName, object oConversationWnd, ref string sTextToSend);
		}
	}
}
