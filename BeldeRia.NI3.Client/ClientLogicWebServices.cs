/*
 * Exposes two remote SOAP operations, an update check and a feed search, as fire-and-forget calls
 * that report back through events. WebServicesLogic starts each call through one shared
 * WebServicesProxy. The matching callback ends the call and raises the completion event with true
 * and the reply, or logs the error and raises it with false and an empty reply. The proxy's
 * synchronous, Begin and End methods all use the same operation metadata.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Diagnostics;
using System.Collections;
using BeldeRia.NI3.Objects;
using BeldeRia.NI3.Helper;

namespace BeldeRia.NI3.Client
{
#region Delegate

	#region CheckUpdate

	/// <remarks/>
	public delegate void CheckUpdateEventHandler(bool callSuccess, ResponseCheckUpdate response);

	#endregion

	#region Feed

	/// <remarks/>
	public delegate void FeedParsedEventHandler(bool callSuccess, Feed feed);

	/// <remarks/>
	public delegate void FeedStartedEventHandler(bool callSuccess, Feed feed);

	#endregion

	#region FindFeeds

	/// <remarks/>
	public delegate void FindFeedsEventHandler(bool callSuccess, ResponseFindFeeds response);

	#endregion

	#region GetContent

	/// <remarks/>
	public delegate void GetContentEventHandler(bool callSuccess, ResponseParserGetContent response);

	#endregion

	#region Manager

	/// <remarks/>
	public delegate void ManagerCompletedEventHandler(bool callSuccess);

	#endregion

#endregion

	#region Logic

	/// <remarks/>
	public sealed class WebServicesLogic
	{
		#region Public Events

		/// <remarks/>
		public event CheckUpdateEventHandler CheckUpdateCompleted;

		/// <remarks/>
		public event FindFeedsEventHandler FindFeedsCompleted;

		#endregion

		#region Private Field

		/// <summary>
		/// One proxy per logic instance, shared by both operations. Its URL and proxy settings are
		/// fixed when it is built, so a later change to UseProxy does not affect this instance.
		/// </summary>
		private WebServicesProxy WebProxy;
		#endregion

		#region Constructor

		/// <remarks/>
		public WebServicesLogic()
		{
			this.WebProxy = new WebServicesProxy();
		}
		#endregion

		#region Public method

		#region CheckUpdate

		/// <remarks/>
		public void CheckUpdate(string product, string version)
		{
			// Returns at once, and the result arrives only through CheckUpdateCompleted. The
			// callback may run on a thread other than the caller's, so handlers that touch
			// thread-bound state must marshal back themselves.
			WebProxy.BeginCheckUpdate(product, version, new AsyncCallback(CheckUpdateCallback), null);
		}

		/// <remarks/>
		private void CheckUpdateCallback(IAsyncResult res)
		{
			// Preset to an empty reply so that, on failure, handlers receive a non-null object
			// rather than null.
			ResponseCheckUpdate response = new ResponseCheckUpdate();
			// Stays false until EndCheckUpdate has returned. This lets the catch tell a transport
			// or parse failure apart from an exception thrown by a handler.
			bool notified = false;
			try
			{
				response = WebProxy.EndCheckUpdate(res);
				// A handler that throws is logged below and not told of a failure as well.
				notified = true;
				if (CheckUpdateCompleted != null)
					CheckUpdateCompleted(true, response);
			}
			catch (Exception ex)
			{
				// Failures are logged and never rethrown, because an exception escaping an async
				// callback would have no caller to reach.
				Logic.AddDebugLog("Error while receiving content of CheckUpdate: " + ex.Message, "WebServiceLogic", LogType.Error);
				if (!notified && CheckUpdateCompleted != null)
					CheckUpdateCompleted(false, response);
			}
		}
		#endregion
		
		#region FindFeeds

		/// <remarks/>
		public void FindFeeds(WebServiceFindFeedsType type, string keyword, int lastIdFeed)
		{
			// Same pattern as CheckUpdate. The three arguments are passed to the service unchanged
			// and are not checked here.
			WebProxy.BeginFindFeeds(type, keyword, lastIdFeed, new AsyncCallback(FindFeedsCallback), null);
		}

		/// <remarks/>
		private void FindFeedsCallback(IAsyncResult res)
		{
			ResponseFindFeeds response = new ResponseFindFeeds();
			bool notified = false;
			try
			{
				response = WebProxy.EndFindFeeds(res);
				// Set before the handler runs, so an exception from a FindFeedsCompleted handler
				// is logged without raising the event a second time with false.
				notified = true;
				if (FindFeedsCompleted != null)
					FindFeedsCompleted(true, response);
			}
			catch (Exception ex)
			{
				Logic.AddDebugLog("Error while receiving content of FindFeeds: " + ex.Message, "WebServiceLogic", LogType.Error);
				if (!notified && FindFeedsCompleted != null)
					FindFeedsCompleted(false, response);
			}
		}
		#endregion
		#endregion
	}
	#endregion
	#region Web Proxy

	/// <remarks/>
	[System.Web.Services.WebServiceBindingAttribute(Name="LogicSoap", Namespace="http://belderia.com/")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	public class WebServicesProxy : System.Web.Services.Protocols.SoapHttpClientProtocol
	{
		
		#region Constructor

		/// <remarks/>
		public WebServicesProxy()
		{
			// Every call goes to this fixed endpoint unless Url is changed on the instance.
			this.Url = "http://webservice.example/Logic.asmx";
			if (Logic.Settings.UseProxy)
			{
				// Without this setting, the base class's default proxy behaviour applies.
				this.Proxy = Helper.GetProxyObject();
			}
		}
		#endregion
		
		#region CheckUpdate

		/// <remarks/>
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://belderia.com/CheckUpdate", RequestNamespace="http://belderia.com/", ResponseNamespace="http://belderia.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[BeldeRia.NI3.Helper.GZipSoapExtensionAttribute()]
		public ResponseCheckUpdate CheckUpdate(string product, string version)
		{
			// Invoke finds this method by name to read its SOAP attributes, so the string must
			// match the method name. The arguments must also appear in the same order as the
			// parameters.
			object[] results = this.Invoke("CheckUpdate", new object[] {
						product,
						version});
			// The first element holds the operation's return value. A reply of another type makes
			// this cast throw.
			return ((ResponseCheckUpdate)(results[0]));
		}

		/// <remarks/>
		public System.IAsyncResult BeginCheckUpdate(string product, string version, System.AsyncCallback callback, object asyncState)
		{
			// Uses the metadata of the synchronous CheckUpdate method. The result must be
			// collected with EndCheckUpdate on the same IAsyncResult.
			return this.BeginInvoke("CheckUpdate", new object[] {
						product,
						version}, callback, asyncState);
		}

		/// <remarks/>
		public ResponseCheckUpdate EndCheckUpdate(System.IAsyncResult asyncResult)
		{
			// Any SOAP fault or transport error from the call is rethrown here, which is why the
			// logic callbacks wrap this call in try.
			object[] results = this.EndInvoke(asyncResult);
			return ((ResponseCheckUpdate)(results[0]));
		}
		#endregion
		
		#region FindFeeds

		/// <remarks/>
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://belderia.com/FindFeeds", RequestNamespace="http://belderia.com/", ResponseNamespace="http://belderia.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[BeldeRia.NI3.Helper.GZipSoapExtensionAttribute()]
		public ResponseFindFeeds FindFeeds(WebServiceFindFeedsType type, string keyword, int lastIdFeed)
		{
			// The order type, keyword, lastIdFeed must match the parameter order of this method.
			object[] results = this.Invoke("FindFeeds", new object[] {
						type,
						keyword,
						lastIdFeed});
			return ((ResponseFindFeeds)(results[0]));
		}

		/// <remarks/>
		public System.IAsyncResult BeginFindFeeds(WebServiceFindFeedsType type, string keyword, int lastIdFeed, System.AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("FindFeeds", new object[] {
						type,
						keyword,
						lastIdFeed}, callback, asyncState);
		}

		/// <remarks/>
		public ResponseFindFeeds EndFindFeeds(System.IAsyncResult asyncResult)
		{
			object[] results = this.EndInvoke(asyncResult);
			return ((ResponseFindFeeds)(results[0]));
		}
		#endregion
	}
	#endregion
	#region Global Class
	internal class Global
	{
		#region Public static field

		/// <summary>
		/// A static field, so every user in the assembly shares one table. It stays null until
		/// assigned.
		/// </summary>
		internal static Hashtable m_FeedProtocolHashtable;

		#endregion
	}
	#endregion

}
