/*
 * Shows a tabbed preferences dialog that copies two shared settings objects, Logic.Settings and
 * UILogic.Settings, into its controls and writes them back. The constructor builds the controls,
 * localizes their captions and adds the language items, then loads values through
 * UpdateUISettings. Apply and OK run ApplySettings. It fills blank numeric boxes, pushes control
 * values into memory, checks the news list against the new limit, saves both settings objects to
 * disk and refreshes the dynamic UI. Each feed ID travels from a list item's tag into
 * _SelectedIdFeed on right-click, and the visit, edit and delete menu items act on it. The update
 * check returns through a callback that is marshalled onto the form's thread.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BeldeRia.NI3.Client;
using BeldeRia.NI3.Objects;

namespace BeldeRia.NI3.Plugin
{
	/// <summary>
	/// Keeps no copy of the settings: every value shown is read from the shared settings objects
	/// and written back to them.
	/// </summary>
	public class PreferencesForm : System.Windows.Forms.Form
	{
		#region Private members

		private System.Windows.Forms.PictureBox picLogo;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabGeneral;
		private System.Windows.Forms.TabPage tabDebug;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.CheckBox chkEnableLogs;
		private System.Windows.Forms.ComboBox cboLanguage;
		private System.Windows.Forms.Label lblLanguage;
		private System.Windows.Forms.TabPage tabProxy;
		private System.Windows.Forms.CheckBox chkUseProxy;
		private System.Windows.Forms.GroupBox grpProxyServer;
		private System.Windows.Forms.TextBox txtProxyAddress;
		private System.Windows.Forms.Label lblProxyAddress;
		private System.Windows.Forms.Label lblProxyPort;
		private System.Windows.Forms.TextBox txtProxyPort;
		private System.Windows.Forms.GroupBox grpProxyUser;
		private System.Windows.Forms.Label lblProxyUser;
		private System.Windows.Forms.TextBox txtProxyUser;
		private System.Windows.Forms.Label lblProxyPassword;
		private System.Windows.Forms.TextBox txtProxyPassword;
		private System.Windows.Forms.CheckBox chkAutoCheckUpdate;
		private System.Windows.Forms.TabPage tabFeeds;
		private System.Windows.Forms.CheckBox chkRefreshFeedsOnStartup;
		private System.Windows.Forms.TextBox txtFeedRefreshTimeInterval;
		private System.Windows.Forms.Label lblFeedRefreshTimeInterval;
		private System.Windows.Forms.TextBox txtNewsListMaxItems;
		private System.Windows.Forms.Label lblNewsListMaxItems;
		private System.Windows.Forms.FontDialog fontDialog;
		private System.Windows.Forms.ColorDialog colorDialog;
		private System.Windows.Forms.CheckBox chkSaveLogsToFile;
		private System.Windows.Forms.CheckBox chkShowPopup;
		private System.Windows.Forms.ListView lvwFeeds;
		private System.Windows.Forms.LinkLabel lnkFindFeeds;
		private System.Windows.Forms.GroupBox grpFeeds;
		private System.Windows.Forms.GroupBox grpNewsOptions;
		private System.Windows.Forms.TabPage tabAbout;
		private System.Windows.Forms.PictureBox picAbout;
		private System.Windows.Forms.Button btnCheckUpdate;
		private System.Windows.Forms.Label lblCopyright;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.PictureBox picSearch;
		private System.Windows.Forms.PictureBox picXml;
		private System.Windows.Forms.LinkLabel lnkAddFeed;
		private System.Windows.Forms.ContextMenu mnuFeeds;
		private System.Windows.Forms.MenuItem mnuFeedsEdit;
		private System.Windows.Forms.MenuItem mnuFeedsDelete;
		private System.Windows.Forms.MenuItem mnuFeedsSep1;
		private System.Windows.Forms.MenuItem mnuFeedsVisitSite;
		private System.Windows.Forms.ColumnHeader colTitle;
		private System.Windows.Forms.ImageList imgListIcons;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// True only while UpdateUISettings assigns stored values. This lets
		/// chkSaveLogsToFile_CheckedChanged tell a programmatic change from a user's click.
		/// </summary>
		private bool _UpdatingUI = false;
		/// <summary>
		/// Feed ID from the tag of the item last right-clicked. It stays 0 until the first
		/// right-click on an item.
		/// </summary>
		private int _SelectedIdFeed = 0;

		#endregion
		
		#region Constructor and destructor

		/// <summary>
		/// Order matters. Controls must exist before captions are set. InitialUIAdditions must add
		/// the language items before UpdateUISettings selects index 0 or 1, because selecting an
		/// index the combo box does not hold throws.
		/// </summary>
		public PreferencesForm()
		{
			// Logs
			Logic.AddDebugLog("Opening Preferences window", "Preferences", LogType.Debug);
			
			// Initialisation
			InitializeComponent();
			// Runs before the form is shown, so a saved location can replace the CenterScreen
			// start set in InitializeComponent.
			SetWindowPosition();
			UpdateUIText();
			InitialUIAdditions();
			UpdateUISettings();			
		}
		
		protected override void Dispose( bool disposing )
		{
			// components owns the image list, so disposing it here releases that list together
			// with the form.
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Generated code

		/// <summary>
		/// Creates, lays out and wires every control. UpdateUIText replaces the captions set here
		/// right afterwards.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PreferencesForm));
			this.picLogo = new System.Windows.Forms.PictureBox();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabGeneral = new System.Windows.Forms.TabPage();
			this.grpNewsOptions = new System.Windows.Forms.GroupBox();
			this.lblNewsListMaxItems = new System.Windows.Forms.Label();
			this.txtNewsListMaxItems = new System.Windows.Forms.TextBox();
			this.chkShowPopup = new System.Windows.Forms.CheckBox();
			this.chkAutoCheckUpdate = new System.Windows.Forms.CheckBox();
			this.lblLanguage = new System.Windows.Forms.Label();
			this.cboLanguage = new System.Windows.Forms.ComboBox();
			this.tabFeeds = new System.Windows.Forms.TabPage();
			this.grpFeeds = new System.Windows.Forms.GroupBox();
			this.lnkAddFeed = new System.Windows.Forms.LinkLabel();
			this.picXml = new System.Windows.Forms.PictureBox();
			this.picSearch = new System.Windows.Forms.PictureBox();
			this.lvwFeeds = new System.Windows.Forms.ListView();
			this.colTitle = new System.Windows.Forms.ColumnHeader();
			this.imgListIcons = new System.Windows.Forms.ImageList(this.components);
			this.lnkFindFeeds = new System.Windows.Forms.LinkLabel();
			this.lblFeedRefreshTimeInterval = new System.Windows.Forms.Label();
			this.txtFeedRefreshTimeInterval = new System.Windows.Forms.TextBox();
			this.chkRefreshFeedsOnStartup = new System.Windows.Forms.CheckBox();
			this.tabProxy = new System.Windows.Forms.TabPage();
			this.grpProxyUser = new System.Windows.Forms.GroupBox();
			this.txtProxyPassword = new System.Windows.Forms.TextBox();
			this.lblProxyPassword = new System.Windows.Forms.Label();
			this.txtProxyUser = new System.Windows.Forms.TextBox();
			this.lblProxyUser = new System.Windows.Forms.Label();
			this.grpProxyServer = new System.Windows.Forms.GroupBox();
			this.txtProxyPort = new System.Windows.Forms.TextBox();
			this.lblProxyPort = new System.Windows.Forms.Label();
			this.lblProxyAddress = new System.Windows.Forms.Label();
			this.txtProxyAddress = new System.Windows.Forms.TextBox();
			this.chkUseProxy = new System.Windows.Forms.CheckBox();
			this.tabDebug = new System.Windows.Forms.TabPage();
			this.chkEnableLogs = new System.Windows.Forms.CheckBox();
			this.chkSaveLogsToFile = new System.Windows.Forms.CheckBox();
			this.tabAbout = new System.Windows.Forms.TabPage();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblCopyright = new System.Windows.Forms.Label();
			this.btnCheckUpdate = new System.Windows.Forms.Button();
			this.picAbout = new System.Windows.Forms.PictureBox();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.fontDialog = new System.Windows.Forms.FontDialog();
			this.colorDialog = new System.Windows.Forms.ColorDialog();
			this.mnuFeeds = new System.Windows.Forms.ContextMenu();
			this.mnuFeedsVisitSite = new System.Windows.Forms.MenuItem();
			this.mnuFeedsSep1 = new System.Windows.Forms.MenuItem();
			this.mnuFeedsEdit = new System.Windows.Forms.MenuItem();
			this.mnuFeedsDelete = new System.Windows.Forms.MenuItem();
			this.tabControl.SuspendLayout();
			this.tabGeneral.SuspendLayout();
			this.grpNewsOptions.SuspendLayout();
			this.tabFeeds.SuspendLayout();
			this.grpFeeds.SuspendLayout();
			this.tabProxy.SuspendLayout();
			this.grpProxyUser.SuspendLayout();
			this.grpProxyServer.SuspendLayout();
			this.tabDebug.SuspendLayout();
			this.tabAbout.SuspendLayout();
			this.SuspendLayout();
			// 
			// picLogo
			// 
			this.picLogo.Image = ((System.Drawing.Image)(resources.GetObject("picLogo.Image")));
			this.picLogo.Location = new System.Drawing.Point(8, 8);
			this.picLogo.Name = "picLogo";
			this.picLogo.Size = new System.Drawing.Size(328, 88);
			this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picLogo.TabIndex = 0;
			this.picLogo.TabStop = false;
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabGeneral);
			this.tabControl.Controls.Add(this.tabFeeds);
			this.tabControl.Controls.Add(this.tabProxy);
			this.tabControl.Controls.Add(this.tabDebug);
			this.tabControl.Controls.Add(this.tabAbout);
			this.tabControl.Location = new System.Drawing.Point(8, 96);
			this.tabControl.Multiline = true;
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(328, 304);
			this.tabControl.TabIndex = 1;
			// 
			// tabGeneral
			// 
			this.tabGeneral.Controls.Add(this.grpNewsOptions);
			this.tabGeneral.Controls.Add(this.chkAutoCheckUpdate);
			this.tabGeneral.Controls.Add(this.lblLanguage);
			this.tabGeneral.Controls.Add(this.cboLanguage);
			this.tabGeneral.Location = new System.Drawing.Point(4, 22);
			this.tabGeneral.Name = "tabGeneral";
			this.tabGeneral.Size = new System.Drawing.Size(320, 278);
			this.tabGeneral.TabIndex = 0;
			this.tabGeneral.Text = "General";
			// 
			// grpNewsOptions
			// 
			this.grpNewsOptions.Controls.Add(this.lblNewsListMaxItems);
			this.grpNewsOptions.Controls.Add(this.txtNewsListMaxItems);
			this.grpNewsOptions.Controls.Add(this.chkShowPopup);
			this.grpNewsOptions.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpNewsOptions.Location = new System.Drawing.Point(8, 104);
			this.grpNewsOptions.Name = "grpNewsOptions";
			this.grpNewsOptions.Size = new System.Drawing.Size(304, 96);
			this.grpNewsOptions.TabIndex = 5;
			this.grpNewsOptions.TabStop = false;
			this.grpNewsOptions.Text = "News options";
			// 
			// lblNewsListMaxItems
			// 
			this.lblNewsListMaxItems.Location = new System.Drawing.Point(48, 64);
			this.lblNewsListMaxItems.Name = "lblNewsListMaxItems";
			this.lblNewsListMaxItems.Size = new System.Drawing.Size(248, 23);
			this.lblNewsListMaxItems.TabIndex = 1;
			this.lblNewsListMaxItems.Text = "Maximum news in list";
			// 
			// txtNewsListMaxItems
			// 
			this.txtNewsListMaxItems.Location = new System.Drawing.Point(8, 56);
			this.txtNewsListMaxItems.MaxLength = 4;
			this.txtNewsListMaxItems.Name = "txtNewsListMaxItems";
			this.txtNewsListMaxItems.Size = new System.Drawing.Size(32, 20);
			this.txtNewsListMaxItems.TabIndex = 0;
			this.txtNewsListMaxItems.Text = "";
			this.txtNewsListMaxItems.TextChanged += new System.EventHandler(this.txtNewsListMaxItems_TextChanged);
			// 
			// chkShowPopup
			// 
			this.chkShowPopup.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkShowPopup.Location = new System.Drawing.Point(8, 24);
			this.chkShowPopup.Name = "chkShowPopup";
			this.chkShowPopup.Size = new System.Drawing.Size(288, 24);
			this.chkShowPopup.TabIndex = 0;
			this.chkShowPopup.Text = "Show popup window when a news is received";
			// 
			// chkAutoCheckUpdate
			// 
			this.chkAutoCheckUpdate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkAutoCheckUpdate.Location = new System.Drawing.Point(8, 64);
			this.chkAutoCheckUpdate.Name = "chkAutoCheckUpdate";
			this.chkAutoCheckUpdate.Size = new System.Drawing.Size(304, 32);
			this.chkAutoCheckUpdate.TabIndex = 4;
			this.chkAutoCheckUpdate.Text = "Regularly check if a new version of the software is available";
			// 
			// lblLanguage
			// 
			this.lblLanguage.Location = new System.Drawing.Point(8, 16);
			this.lblLanguage.Name = "lblLanguage";
			this.lblLanguage.Size = new System.Drawing.Size(112, 16);
			this.lblLanguage.TabIndex = 3;
			this.lblLanguage.Text = "Language:";
			// 
			// cboLanguage
			// 
			this.cboLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboLanguage.Location = new System.Drawing.Point(8, 32);
			this.cboLanguage.Name = "cboLanguage";
			this.cboLanguage.Size = new System.Drawing.Size(121, 21);
			this.cboLanguage.TabIndex = 2;
			// 
			// tabFeeds
			// 
			this.tabFeeds.Controls.Add(this.grpFeeds);
			this.tabFeeds.Controls.Add(this.lblFeedRefreshTimeInterval);
			this.tabFeeds.Controls.Add(this.txtFeedRefreshTimeInterval);
			this.tabFeeds.Controls.Add(this.chkRefreshFeedsOnStartup);
			this.tabFeeds.Location = new System.Drawing.Point(4, 22);
			this.tabFeeds.Name = "tabFeeds";
			this.tabFeeds.Size = new System.Drawing.Size(320, 278);
			this.tabFeeds.TabIndex = 5;
			this.tabFeeds.Text = "Feeds";
			// 
			// grpFeeds
			// 
			this.grpFeeds.Controls.Add(this.lnkAddFeed);
			this.grpFeeds.Controls.Add(this.picXml);
			this.grpFeeds.Controls.Add(this.picSearch);
			this.grpFeeds.Controls.Add(this.lvwFeeds);
			this.grpFeeds.Controls.Add(this.lnkFindFeeds);
			this.grpFeeds.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpFeeds.Location = new System.Drawing.Point(8, 80);
			this.grpFeeds.Name = "grpFeeds";
			this.grpFeeds.Size = new System.Drawing.Size(304, 192);
			this.grpFeeds.TabIndex = 10;
			this.grpFeeds.TabStop = false;
			this.grpFeeds.Text = "Manage your feeds";
			// 
			// lnkAddFeed
			// 
			this.lnkAddFeed.Location = new System.Drawing.Point(40, 160);
			this.lnkAddFeed.Name = "lnkAddFeed";
			this.lnkAddFeed.Size = new System.Drawing.Size(112, 24);
			this.lnkAddFeed.TabIndex = 12;
			this.lnkAddFeed.TabStop = true;
			this.lnkAddFeed.Text = "Add feed...";
			this.lnkAddFeed.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkAddFeed_LinkClicked);
			// 
			// picXml
			// 
			this.picXml.Image = ((System.Drawing.Image)(resources.GetObject("picXml.Image")));
			this.picXml.Location = new System.Drawing.Point(8, 160);
			this.picXml.Name = "picXml";
			this.picXml.Size = new System.Drawing.Size(31, 14);
			this.picXml.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picXml.TabIndex = 11;
			this.picXml.TabStop = false;
			// 
			// picSearch
			// 
			this.picSearch.Image = ((System.Drawing.Image)(resources.GetObject("picSearch.Image")));
			this.picSearch.Location = new System.Drawing.Point(152, 160);
			this.picSearch.Name = "picSearch";
			this.picSearch.Size = new System.Drawing.Size(16, 16);
			this.picSearch.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picSearch.TabIndex = 10;
			this.picSearch.TabStop = false;
			// 
			// lvwFeeds
			// 
			this.lvwFeeds.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.colTitle});
			this.lvwFeeds.Location = new System.Drawing.Point(8, 24);
			this.lvwFeeds.MultiSelect = false;
			this.lvwFeeds.Name = "lvwFeeds";
			this.lvwFeeds.Size = new System.Drawing.Size(288, 128);
			this.lvwFeeds.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvwFeeds.TabIndex = 7;
			this.lvwFeeds.View = System.Windows.Forms.View.Details;
			this.lvwFeeds.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lvwFeeds_MouseUp);
			// 
			// colTitle
			// 
			this.colTitle.Text = "Title";
			this.colTitle.Width = 284;
			// 
			// imgListIcons
			// 
			this.imgListIcons.ImageSize = new System.Drawing.Size(16, 16);
			this.imgListIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListIcons.ImageStream")));
			this.imgListIcons.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// lnkFindFeeds
			// 
			this.lnkFindFeeds.Location = new System.Drawing.Point(168, 160);
			this.lnkFindFeeds.Name = "lnkFindFeeds";
			this.lnkFindFeeds.Size = new System.Drawing.Size(128, 24);
			this.lnkFindFeeds.TabIndex = 9;
			this.lnkFindFeeds.TabStop = true;
			this.lnkFindFeeds.Text = "Search for feeds";
			this.lnkFindFeeds.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkFindFeeds_LinkClicked);
			// 
			// lblFeedRefreshTimeInterval
			// 
			this.lblFeedRefreshTimeInterval.Location = new System.Drawing.Point(32, 48);
			this.lblFeedRefreshTimeInterval.Name = "lblFeedRefreshTimeInterval";
			this.lblFeedRefreshTimeInterval.Size = new System.Drawing.Size(272, 23);
			this.lblFeedRefreshTimeInterval.TabIndex = 2;
			this.lblFeedRefreshTimeInterval.Text = "Time interval between each feed refresh (in minutes)";
			// 
			// txtFeedRefreshTimeInterval
			// 
			this.txtFeedRefreshTimeInterval.Location = new System.Drawing.Point(8, 48);
			this.txtFeedRefreshTimeInterval.MaxLength = 2;
			this.txtFeedRefreshTimeInterval.Name = "txtFeedRefreshTimeInterval";
			this.txtFeedRefreshTimeInterval.Size = new System.Drawing.Size(24, 20);
			this.txtFeedRefreshTimeInterval.TabIndex = 1;
			this.txtFeedRefreshTimeInterval.Text = "";
			this.txtFeedRefreshTimeInterval.TextChanged += new System.EventHandler(this.txtFeedRefreshTimeInterval_TextChanged);
			// 
			// chkRefreshFeedsOnStartup
			// 
			this.chkRefreshFeedsOnStartup.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkRefreshFeedsOnStartup.Location = new System.Drawing.Point(8, 16);
			this.chkRefreshFeedsOnStartup.Name = "chkRefreshFeedsOnStartup";
			this.chkRefreshFeedsOnStartup.Size = new System.Drawing.Size(304, 24);
			this.chkRefreshFeedsOnStartup.TabIndex = 0;
			this.chkRefreshFeedsOnStartup.Text = "Refresh news on startup";
			// 
			// tabProxy
			// 
			this.tabProxy.Controls.Add(this.grpProxyUser);
			this.tabProxy.Controls.Add(this.grpProxyServer);
			this.tabProxy.Controls.Add(this.chkUseProxy);
			this.tabProxy.Location = new System.Drawing.Point(4, 22);
			this.tabProxy.Name = "tabProxy";
			this.tabProxy.Size = new System.Drawing.Size(320, 278);
			this.tabProxy.TabIndex = 3;
			this.tabProxy.Text = "Proxy";
			// 
			// grpProxyUser
			// 
			this.grpProxyUser.Controls.Add(this.txtProxyPassword);
			this.grpProxyUser.Controls.Add(this.lblProxyPassword);
			this.grpProxyUser.Controls.Add(this.txtProxyUser);
			this.grpProxyUser.Controls.Add(this.lblProxyUser);
			this.grpProxyUser.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpProxyUser.Location = new System.Drawing.Point(8, 112);
			this.grpProxyUser.Name = "grpProxyUser";
			this.grpProxyUser.Size = new System.Drawing.Size(304, 80);
			this.grpProxyUser.TabIndex = 2;
			this.grpProxyUser.TabStop = false;
			this.grpProxyUser.Text = "Proxy user";
			// 
			// txtProxyPassword
			// 
			this.txtProxyPassword.Location = new System.Drawing.Point(88, 48);
			this.txtProxyPassword.MaxLength = 200;
			this.txtProxyPassword.Name = "txtProxyPassword";
			this.txtProxyPassword.PasswordChar = '*';
			this.txtProxyPassword.TabIndex = 3;
			this.txtProxyPassword.Text = "";
			// 
			// lblProxyPassword
			// 
			this.lblProxyPassword.Location = new System.Drawing.Point(8, 48);
			this.lblProxyPassword.Name = "lblProxyPassword";
			this.lblProxyPassword.Size = new System.Drawing.Size(80, 23);
			this.lblProxyPassword.TabIndex = 2;
			this.lblProxyPassword.Text = "Password:";
			// 
			// txtProxyUser
			// 
			this.txtProxyUser.Location = new System.Drawing.Point(88, 24);
			this.txtProxyUser.MaxLength = 200;
			this.txtProxyUser.Name = "txtProxyUser";
			this.txtProxyUser.Size = new System.Drawing.Size(184, 20);
			this.txtProxyUser.TabIndex = 1;
			this.txtProxyUser.Text = "";
			// 
			// lblProxyUser
			// 
			this.lblProxyUser.Location = new System.Drawing.Point(8, 24);
			this.lblProxyUser.Name = "lblProxyUser";
			this.lblProxyUser.Size = new System.Drawing.Size(80, 23);
			this.lblProxyUser.TabIndex = 0;
			this.lblProxyUser.Text = "User:";
			// 
			// grpProxyServer
			// 
			this.grpProxyServer.Controls.Add(this.txtProxyPort);
			this.grpProxyServer.Controls.Add(this.lblProxyPort);
			this.grpProxyServer.Controls.Add(this.lblProxyAddress);
			this.grpProxyServer.Controls.Add(this.txtProxyAddress);
			this.grpProxyServer.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpProxyServer.Location = new System.Drawing.Point(8, 48);
			this.grpProxyServer.Name = "grpProxyServer";
			this.grpProxyServer.Size = new System.Drawing.Size(304, 56);
			this.grpProxyServer.TabIndex = 1;
			this.grpProxyServer.TabStop = false;
			this.grpProxyServer.Text = "Proxy server";
			// 
			// txtProxyPort
			// 
			this.txtProxyPort.Location = new System.Drawing.Point(248, 24);
			this.txtProxyPort.MaxLength = 10;
			this.txtProxyPort.Name = "txtProxyPort";
			this.txtProxyPort.Size = new System.Drawing.Size(48, 20);
			this.txtProxyPort.TabIndex = 3;
			this.txtProxyPort.Text = "";
			// 
			// lblProxyPort
			// 
			this.lblProxyPort.Location = new System.Drawing.Point(208, 24);
			this.lblProxyPort.Name = "lblProxyPort";
			this.lblProxyPort.Size = new System.Drawing.Size(32, 23);
			this.lblProxyPort.TabIndex = 2;
			this.lblProxyPort.Text = "Port:";
			// 
			// lblProxyAddress
			// 
			this.lblProxyAddress.Location = new System.Drawing.Point(8, 24);
			this.lblProxyAddress.Name = "lblProxyAddress";
			this.lblProxyAddress.Size = new System.Drawing.Size(80, 23);
			this.lblProxyAddress.TabIndex = 1;
			this.lblProxyAddress.Text = "Address:";
			// 
			// txtProxyAddress
			// 
			this.txtProxyAddress.Location = new System.Drawing.Point(88, 24);
			this.txtProxyAddress.MaxLength = 200;
			this.txtProxyAddress.Name = "txtProxyAddress";
			this.txtProxyAddress.Size = new System.Drawing.Size(104, 20);
			this.txtProxyAddress.TabIndex = 0;
			this.txtProxyAddress.Text = "";
			// 
			// chkUseProxy
			// 
			this.chkUseProxy.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkUseProxy.Location = new System.Drawing.Point(8, 16);
			this.chkUseProxy.Name = "chkUseProxy";
			this.chkUseProxy.Size = new System.Drawing.Size(304, 24);
			this.chkUseProxy.TabIndex = 0;
			this.chkUseProxy.Text = "Use a proxy server to access Internet";
			this.chkUseProxy.CheckedChanged += new System.EventHandler(this.chkUseProxy_CheckedChanged);
			// 
			// tabDebug
			// 
			this.tabDebug.Controls.Add(this.chkEnableLogs);
			this.tabDebug.Controls.Add(this.chkSaveLogsToFile);
			this.tabDebug.Location = new System.Drawing.Point(4, 22);
			this.tabDebug.Name = "tabDebug";
			this.tabDebug.Size = new System.Drawing.Size(320, 278);
			this.tabDebug.TabIndex = 1;
			this.tabDebug.Text = "Debug";
			// 
			// chkEnableLogs
			// 
			this.chkEnableLogs.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkEnableLogs.Location = new System.Drawing.Point(8, 16);
			this.chkEnableLogs.Name = "chkEnableLogs";
			this.chkEnableLogs.Size = new System.Drawing.Size(304, 24);
			this.chkEnableLogs.TabIndex = 0;
			this.chkEnableLogs.Text = "Enable debugging logs";
			this.chkEnableLogs.CheckedChanged += new System.EventHandler(this.chkEnableLogs_CheckedChanged);
			// 
			// chkSaveLogsToFile
			// 
			this.chkSaveLogsToFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkSaveLogsToFile.Location = new System.Drawing.Point(8, 40);
			this.chkSaveLogsToFile.Name = "chkSaveLogsToFile";
			this.chkSaveLogsToFile.Size = new System.Drawing.Size(304, 24);
			this.chkSaveLogsToFile.TabIndex = 0;
			this.chkSaveLogsToFile.Text = "Save logs to file";
			this.chkSaveLogsToFile.CheckedChanged += new System.EventHandler(this.chkSaveLogsToFile_CheckedChanged);
			// 
			// tabAbout
			// 
			this.tabAbout.Controls.Add(this.lblVersion);
			this.tabAbout.Controls.Add(this.lblCopyright);
			this.tabAbout.Controls.Add(this.btnCheckUpdate);
			this.tabAbout.Controls.Add(this.picAbout);
			this.tabAbout.Location = new System.Drawing.Point(4, 22);
			this.tabAbout.Name = "tabAbout";
			this.tabAbout.Size = new System.Drawing.Size(320, 278);
			this.tabAbout.TabIndex = 6;
			this.tabAbout.Text = "About";
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new System.Drawing.Point(16, 248);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(160, 16);
			this.lblVersion.TabIndex = 3;
			this.lblVersion.Text = "Plugin version";
			// 
			// lblCopyright
			// 
			this.lblCopyright.Location = new System.Drawing.Point(16, 232);
			this.lblCopyright.Name = "lblCopyright";
			this.lblCopyright.Size = new System.Drawing.Size(184, 16);
			this.lblCopyright.TabIndex = 2;
			this.lblCopyright.Text = "©2005 BeldeRia Technologies Inc.";
			// 
			// btnCheckUpdate
			// 
			this.btnCheckUpdate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCheckUpdate.Location = new System.Drawing.Point(200, 248);
			this.btnCheckUpdate.Name = "btnCheckUpdate";
			this.btnCheckUpdate.Size = new System.Drawing.Size(112, 23);
			this.btnCheckUpdate.TabIndex = 1;
			this.btnCheckUpdate.Text = "Check for update";
			this.btnCheckUpdate.Click += new System.EventHandler(this.btnCheckUpdate_Click);
			// 
			// picAbout
			// 
			this.picAbout.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picAbout.Image = ((System.Drawing.Image)(resources.GetObject("picAbout.Image")));
			this.picAbout.Location = new System.Drawing.Point(16, 8);
			this.picAbout.Name = "picAbout";
			this.picAbout.Size = new System.Drawing.Size(290, 220);
			this.picAbout.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picAbout.TabIndex = 0;
			this.picAbout.TabStop = false;
			this.picAbout.Click += new System.EventHandler(this.picAbout_Click);
			// 
			// btnSave
			// 
			this.btnSave.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSave.Location = new System.Drawing.Point(96, 408);
			this.btnSave.Name = "btnSave";
			this.btnSave.TabIndex = 2;
			this.btnSave.Text = "OK";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(176, 408);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnApply
			// 
			this.btnApply.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnApply.Location = new System.Drawing.Point(256, 408);
			this.btnApply.Name = "btnApply";
			this.btnApply.TabIndex = 4;
			this.btnApply.Text = "Apply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// fontDialog
			// 
			this.fontDialog.MaxSize = 20;
			this.fontDialog.MinSize = 8;
			this.fontDialog.ShowEffects = false;
			this.fontDialog.ShowHelp = true;
			// 
			// colorDialog
			// 
			this.colorDialog.AllowFullOpen = false;
			this.colorDialog.SolidColorOnly = true;
			// 
			// mnuFeeds
			// 
			this.mnuFeeds.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.mnuFeedsVisitSite,
																					 this.mnuFeedsSep1,
																					 this.mnuFeedsEdit,
																					 this.mnuFeedsDelete});
			// 
			// mnuFeedsVisitSite
			// 
			this.mnuFeedsVisitSite.Index = 0;
			this.mnuFeedsVisitSite.Text = "Visit site";
			this.mnuFeedsVisitSite.Click += new System.EventHandler(this.mnuFeedsVisitSite_Click);
			// 
			// mnuFeedsSep1
			// 
			this.mnuFeedsSep1.Index = 1;
			this.mnuFeedsSep1.Text = "-";
			// 
			// mnuFeedsEdit
			// 
			this.mnuFeedsEdit.Index = 2;
			this.mnuFeedsEdit.Text = "Edit feed...";
			this.mnuFeedsEdit.Click += new System.EventHandler(this.mnuFeedsEdit_Click);
			// 
			// mnuFeedsDelete
			// 
			this.mnuFeedsDelete.Index = 3;
			this.mnuFeedsDelete.Text = "Delete feed";
			this.mnuFeedsDelete.Click += new System.EventHandler(this.mnuFeedsDelete_Click);
			// 
			// PreferencesForm
			// 
			this.AcceptButton = this.btnSave;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(344, 440);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.picLogo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PreferencesForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Preferences";
			this.LocationChanged += new System.EventHandler(this.PreferencesForm_LocationChanged);
			this.tabControl.ResumeLayout(false);
			this.tabGeneral.ResumeLayout(false);
			this.grpNewsOptions.ResumeLayout(false);
			this.tabFeeds.ResumeLayout(false);
			this.grpFeeds.ResumeLayout(false);
			this.tabProxy.ResumeLayout(false);
			this.grpProxyUser.ResumeLayout(false);
			this.grpProxyServer.ResumeLayout(false);
			this.tabDebug.ResumeLayout(false);
			this.tabAbout.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Delegates

		/// <summary>
		/// Lets UpdateUISettings re-invoke itself on the form's thread through Control.Invoke.
		/// </summary>
		public delegate void UpdateUISettingsDelegate();

		#endregion

		#region Public methods
		
		/// <summary>
		/// Assigns each caption whatever UILogic.Text.Show returns for its key in the current
		/// language, so it must run again after the language changes.
		/// </summary>
		public void UpdateUIText()
		{
			// Window title
			this.Text = UILogic.Text.Show("prefTitle");

			// Buttons
			btnSave.Text   = UILogic.Text.Show("genOK");
			btnCancel.Text = UILogic.Text.Show("genCancel");
			btnApply.Text  = UILogic.Text.Show("genApply");
			
			// Tabs titles
			tabGeneral.Text = UILogic.Text.Show("prefTabGeneral");
			tabFeeds.Text   = UILogic.Text.Show("prefTabFeeds");
			tabProxy.Text   = UILogic.Text.Show("prefTabProxy");
			tabDebug.Text   = UILogic.Text.Show("prefTabDebug");
			tabAbout.Text   = UILogic.Text.Show("prefTabAbout");
			
			// Tab General
			chkAutoCheckUpdate.Text = UILogic.Text.Show("prefAutoCheckUpdate");
			lblLanguage.Text = UILogic.Text.Show("prefLanguage");
			lblNewsListMaxItems.Text = UILogic.Text.Show("prefNewsListMaxItems");
			chkShowPopup.Text = UILogic.Text.Show("prefShowPopup");
			grpNewsOptions.Text = UILogic.Text.Show("prefGrpNewsOptions");

			// Tab feeds
			chkRefreshFeedsOnStartup.Text = UILogic.Text.Show("prefRefreshFeedsOnStartup");
			lblFeedRefreshTimeInterval.Text = UILogic.Text.Show("prefFeedRefreshTimeInterval");
			grpFeeds.Text = UILogic.Text.Show("prefGrpFeeds");
			colTitle.Text = UILogic.Text.Show("prefColTitle");	
			lnkAddFeed.Text = UILogic.Text.Show("prefBtnAddFeed");
			lnkFindFeeds.Text = UILogic.Text.Show("prefLnkFindFeeds");

			// Tab proxy
			chkUseProxy.Text       = UILogic.Text.Show("prefUseProxy");
			grpProxyServer.Text    = UILogic.Text.Show("prefGrpProxyServer");
			grpProxyUser.Text      = UILogic.Text.Show("prefGrpProxyUser");
			lblProxyAddress.Text   = UILogic.Text.Show("prefProxyAddress");
			lblProxyPort.Text      = UILogic.Text.Show("prefProxyPort");
			lblProxyUser.Text      = UILogic.Text.Show("prefProxyUser"); 
			lblProxyPassword.Text  = UILogic.Text.Show("prefProxyPassword");

			// Tab debug
			chkEnableLogs.Text = UILogic.Text.Show("prefEnableLogs");
			chkSaveLogsToFile.Text = UILogic.Text.Show("prefSaveLogsToFile");
			
			// Tab about
			btnCheckUpdate.Text = UILogic.Text.Show("prefBtnCheckUpdate");
			
			// News list context menu
			mnuFeedsEdit.Text = UILogic.Text.Show("prefMnuFeedsEdit");
			mnuFeedsDelete.Text = UILogic.Text.Show("prefMnuFeedsDelete");
			mnuFeedsVisitSite.Text = UILogic.Text.Show("prefMnuFeedsVisitSite");

			Logic.AddDebugLog("Updated UI text using language '" + UILogic.Settings.Language.ToString() + "'", "Preferences", LogType.Debug);
		}

		/// <summary>
		/// Reloads every control and the feed list from the stored settings, which discards any
		/// edit that has not been applied.
		/// </summary>
		public void UpdateUISettings()
		{
			// Windows Forms controls may only be touched from the thread that created them. A call
			// from another thread is re-run synchronously on the form's thread.
			if (this.InvokeRequired == true)
			{
				UpdateUISettingsDelegate d = new UpdateUISettingsDelegate(this.UpdateUISettings);
				this.Invoke(d, new object[] {});
				return;
			}
			
			// Set before any control changes, so the CheckedChanged handlers fired by these
			// assignments know the change did not come from the user.
			_UpdatingUI = true;
			
			// General settings
			if (UILogic.Settings.Language == AppLanguage.French)
			{
				// Index 1 is Français and 0 is English, matching the order InitialUIAdditions adds
				// them. Any language other than French is shown as English.
				cboLanguage.SelectedIndex = 1;
			}
			else
			{
				cboLanguage.SelectedIndex = 0;
			}

			// Debug settings
			chkEnableLogs.Checked = Logic.Settings.EnableLogs;
			// chkEnableLogs_CheckedChanged also sets this, but it fires only when the checked
			// state actually changes, so it is set explicitly here.
			chkSaveLogsToFile.Enabled = Logic.Settings.EnableLogs;
			chkSaveLogsToFile.Checked = Logic.Settings.SaveLogsToFile;

			// Feeds settings
			chkRefreshFeedsOnStartup.Checked = UILogic.Settings.RefreshFeedsOnStartup;
			txtFeedRefreshTimeInterval.Text = UILogic.Settings.FeedRefreshTimeInterval.ToString();
			txtNewsListMaxItems.Text = Logic.Settings.NewsListMaxItems.ToString();
			chkAutoCheckUpdate.Checked = UILogic.Settings.AutoCheckUpdate;
			chkShowPopup.Checked = UILogic.Settings.ShowPopupWindow;
	
			// Proxy settings
			chkUseProxy.Checked = Logic.Settings.UseProxy;
			// Set directly for the same reason: chkUseProxy_CheckedChanged does not fire if the
			// box already held this value.
			grpProxyServer.Enabled = Logic.Settings.UseProxy;
			grpProxyUser.Enabled = Logic.Settings.UseProxy;
			txtProxyAddress.Text = Logic.Settings.ProxyAddress;
			txtProxyPort.Text = Logic.Settings.ProxyPort;
			txtProxyUser.Text = Logic.Settings.ProxyUser;
			txtProxyPassword.Text = Logic.Settings.ProxyPassword;

			// Feeds list
			lvwFeeds.Items.Clear();
			for (int i = 0; i < Logic.GetFeedList(NewsListView.Latest).Count; i++)
			{
				ListViewItem NewItem = new ListViewItem();
				NewItem.Text = Logic.GetFeedList(NewsListView.Latest)[i].Title;
				// lvwFeeds_MouseUp casts this tag back with (int), so it must hold a boxed int.
				NewItem.Tag = Logic.GetFeedList(NewsListView.Latest)[i].ID;
				lvwFeeds.Items.Add(NewItem);
			}

			Logic.AddDebugLog("Updated UI elements from settings", "Preferences", LogType.Debug);
			
			_UpdatingUI = false;
		}

		/// <summary>
		/// Writes the control values into both settings objects without saving them. Both numeric
		/// boxes must hold digits, because int.Parse throws on empty text. ApplySettings fills the
		/// blanks before calling this.
		/// </summary>
		public void UpdateSettingsInMemory()
		{
			// General settings
			if (cboLanguage.SelectedIndex == 0)
			{
				// With no item selected (index -1), neither branch runs and the language stays
				// unchanged.
				UILogic.SetCurrentLanguage(AppLanguage.English);
			}
			else if (cboLanguage.SelectedIndex == 1)
			{
				UILogic.SetCurrentLanguage(AppLanguage.French);
			}

			// Debug settings
			Logic.Settings.EnableLogs = chkEnableLogs.Checked;
			Logic.Settings.SaveLogsToFile = chkSaveLogsToFile.Checked;

			// Feeds settings
			UILogic.Settings.RefreshFeedsOnStartup = chkRefreshFeedsOnStartup.Checked;
			// The MaxLength limits of 2 and 4 characters cap these values at 99 minutes and 9999
			// items.
			UILogic.Settings.FeedRefreshTimeInterval = int.Parse(txtFeedRefreshTimeInterval.Text);
			Logic.Settings.NewsListMaxItems = int.Parse(txtNewsListMaxItems.Text);
			UILogic.Settings.AutoCheckUpdate = chkAutoCheckUpdate.Checked;
			UILogic.Settings.ShowPopupWindow = chkShowPopup.Checked;

			// Proxy settings
			Logic.Settings.UseProxy = chkUseProxy.Checked;
			Logic.Settings.ProxyAddress = txtProxyAddress.Text;
			// The port is kept as text, and no numeric check is made on it here.
			Logic.Settings.ProxyPort = txtProxyPort.Text;
			Logic.Settings.ProxyUser = txtProxyUser.Text;
			Logic.Settings.ProxyPassword = txtProxyPassword.Text;

			Logic.AddDebugLog("Updated application settings", "Preferences", LogType.Debug);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// The steps run in this order for two reasons. The stored maximum must be current before
		/// the news list is checked against it. Memory must be updated before both settings objects
		/// are written to disk and the UI is refreshed from them.
		/// </summary>
		private void ApplySettings()
		{
			// Check if an user input is empty
			if (txtFeedRefreshTimeInterval.Text == "")
			{
				// The TextChanged handlers blank any text Helper.IsNumber rejects, so an empty
				// interval is the case to fill here. It becomes 5 minutes.
				txtFeedRefreshTimeInterval.Text = "5";
			}
			// Both empty and "0" become 1000. For example, a user who types 0 and clicks Apply
			// sees the box change to 1000.
			if (txtNewsListMaxItems.Text == "" || txtNewsListMaxItems.Text == "0")
			{
				txtNewsListMaxItems.Text = "1000";
			}

			this.UpdateSettingsInMemory();
			// Checks the feeds news list against the new maximum now, so a lowered limit takes
			// effect on this click.
			Logic.VerifyNewsListLength(NewsListView.Latest, Logic.Settings.NewsListMaxItems);
			UILogic.SaveSettingsToDisk();
			Logic.SaveSettingsToDisk();
			UILogic.UpdateAllUIText();
			UILogic.UpdateAllDynamicUI();

			// Set last, after saving, for other code to read. This form never clears it.
			UILogic.Settings.PreferencesHaveChanged = true;
		}

		/// <summary>
		/// Runs once from the constructor. Calling it again would add both languages a second time.
		/// </summary>
		private void InitialUIAdditions()
		{
			// Languages combobox
			cboLanguage.Items.Add("English");
			cboLanguage.Items.Add("Français");

			// Version
			lblVersion.Text = UILogic.Text.Show("prefPluginVersion") +  " " + Logic.Settings.APP_VERSION;

			Logic.AddDebugLog("Completed initial additionnal UI elements", "Preferences", LogType.Debug);
		}

		private void SetWindowPosition()
		{
			// Point.Empty means no location has been stored, so the CenterScreen start is kept.
			if (UILogic.Settings.PreferenceWindowLocation != Point.Empty)
			{
				// Manual is required, because with CenterScreen the assigned Location would be
				// overridden when the form is shown.
				this.StartPosition = FormStartPosition.Manual;
				this.Location = UILogic.Settings.PreferenceWindowLocation;
			}
		}

		/// <summary>
		/// The button stays disabled and the wait cursor shows until CheckUpdateCompleted restores
		/// them, so a second click cannot start another check meanwhile.
		/// </summary>
		private void CheckUpdate()
		{
			btnCheckUpdate.Enabled = false;
			this.Cursor = Cursors.WaitCursor;

			WebServicesLogic ws = new WebServicesLogic();
			ws.CheckUpdateCompleted += new CheckUpdateEventHandler(CheckUpdateCompleted);
			ws.CheckUpdate(Logic.Settings.PRODUCT_TAG, Logic.Settings.APP_VERSION);
		}

		private delegate void CheckUpdateCompletedDelegate(bool callSuccess, ResponseCheckUpdate response);
		/// <summary>
		/// Completion callback for the update check; it can arrive on a thread other than the
		/// form's.
		/// </summary>
		private void CheckUpdateCompleted(bool callSuccess, ResponseCheckUpdate response)
		{
			// The button, cursor and message boxes below must be touched on the form's thread, so
			// the call is marshalled there first.
			if (this.InvokeRequired == true)
			{
				CheckUpdateCompletedDelegate d = new CheckUpdateCompletedDelegate(this.CheckUpdateCompleted);
				this.Invoke(d, new object[]{ callSuccess, response });
				return;
			}
			// The button and cursor are restored before the result is examined, so they recover on
			// failure too.
			btnCheckUpdate.Enabled = true;
			this.Cursor = Cursors.Default;
			// callSuccess is tested first, so response is not read when the call failed. On any
			// failure only a log entry is written, and the user sees no message.
			if (callSuccess == false || response.ErrorCode != WebServiceErrorCode.NoError)
			{
				Logic.AddDebugLog("Error while trying to check for new version updates", "Preferences", LogType.Error);
				return;
			}
			if (response.NewerVersionAvailable == true)
			{
				Logic.AddDebugLog("Newer version of application is available for download.", "Preferences", LogType.Debug);
				// Yes is the default button, and choosing it opens the download page from the
				// response in the default browser.
				DialogResult answer = System.Windows.Forms.MessageBox.Show(this, UILogic.Text.Show("mainUpdateNewVersion"), UILogic.Text.Show("mainUpdateTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				if (answer == DialogResult.Yes)
				{
					Helper.BrowserDefaultOpenUrl(response.WebDownloadPage);
				}
			}
			else
			{
				System.Windows.Forms.MessageBox.Show(this, UILogic.Text.Show("mainUpdateMostRecent"), UILogic.Text.Show("mainUpdateTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		#endregion
		
		#region Form events

		/// <summary>
		/// Also runs as the form's CancelButton, so Escape closes the window too. Changes already
		/// saved with Apply stay, and LocationChanged has already stored the window position in
		/// memory.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Logic.AddDebugLog("'Close' button clicked", "Preferences", LogType.Debug);

			// Close the current window
			this.Close();
			
			Logic.AddDebugLog("Form closed", "Preferences", LogType.Debug);
		}

		private void btnApply_Click(object sender, System.EventArgs e)
		{
			Logic.AddDebugLog("'Apply' button clicked", "Preferences", LogType.Debug);

			this.ApplySettings();
		}

		/// <summary>
		/// As the AcceptButton, this also runs on Enter. It applies settings the same way as Apply,
		/// then closes the window.
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			Logic.AddDebugLog("'Save' button clicked", "Preferences", LogType.Debug);

			this.ApplySettings();
			this.Close();

			Logic.AddDebugLog("Form closed", "Preferences", LogType.Debug);
		}
		
		private void chkUseProxy_CheckedChanged(object sender, System.EventArgs e)
		{
			// Disable or enable proxy groups
			grpProxyServer.Enabled = chkUseProxy.Checked;
			grpProxyUser.Enabled = chkUseProxy.Checked;
		}
		
		/// <summary>
		/// Only a normal-state position is stored, so minimizing or maximizing never records a
		/// location that SetWindowPosition would later reopen at.
		/// </summary>
		private void PreferencesForm_LocationChanged(object sender, System.EventArgs e)
		{
			if (this.WindowState == FormWindowState.Normal)
			{
				UILogic.Settings.PreferenceWindowLocation = this.Location;
			}
		}

		/// <summary>
		/// Clearing the text raises this handler again, now with empty text. ApplySettings later
		/// turns an empty box into the default 5.
		/// </summary>
		private void txtFeedRefreshTimeInterval_TextChanged(object sender, System.EventArgs e)
		{
			if (Helper.IsNumber(txtFeedRefreshTimeInterval.Text) == false)
			{
				txtFeedRefreshTimeInterval.Text = "";
			}
		}

		private void picPower_Click(object sender, System.EventArgs e)
		{
			Helper.BrowserDefaultOpenUrl("http://www.feed-cache.example");
		}

		/// <summary>
		/// Same rule as the refresh interval box. An empty result becomes 1000 when settings are
		/// applied.
		/// </summary>
		private void txtNewsListMaxItems_TextChanged(object sender, System.EventArgs e)
		{
			if (Helper.IsNumber(txtNewsListMaxItems.Text) == false)
			{
				txtNewsListMaxItems.Text = "";
			}	
		}
		
		/// <summary>
		/// Saving to file is offered only while logging is enabled. Its checked state is kept, not
		/// cleared.
		/// </summary>
		private void chkEnableLogs_CheckedChanged(object sender, System.EventArgs e)
		{
			chkSaveLogsToFile.Enabled = chkEnableLogs.Checked;
		}

		private void chkSaveLogsToFile_CheckedChanged(object sender, System.EventArgs e)
		{
			// Warns only when the user turns the option on. _UpdatingUI suppresses the warning
			// while UpdateUISettings loads a stored true value.
			if (chkSaveLogsToFile.Checked == true && _UpdatingUI == false)
			{
				System.Windows.Forms.MessageBox.Show(this, UILogic.Text.Show("prefWarningSaveLogsToFile"), UILogic.Text.Show("genWarning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void btnCheckUpdate_Click(object sender, System.EventArgs e)
		{
			this.CheckUpdate();
		}

		private void picAbout_Click(object sender, System.EventArgs e)
		{
			Helper.BrowserDefaultOpenUrl("http://www.product-site.example");
		}

		private void lnkFindFeeds_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			UILogic.OpenFindFeedsWindow();
		}

		private void lnkAddFeed_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			UILogic.OpenFeedWindow();
		}

		/// <summary>
		/// On a right-click over an item, records that item's feed ID and opens the context menu. A
		/// click on empty space shows no menu and leaves _SelectedIdFeed unchanged.
		/// </summary>
		private void lvwFeeds_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			//Event when user right click on lvwFeeds listview
			try
			{
				if (e.Button == System.Windows.Forms.MouseButtons.Right)
				{
					ListViewItem clickedItem;
					clickedItem = lvwFeeds.GetItemAt(e.X, e.Y);
					if (clickedItem != null)
					{
						// A failed cast is caught below and only logged, and no menu appears.
						_SelectedIdFeed = (int) clickedItem.Tag;

						// The point is relative to lvwFeeds, which matches the mouse coordinates
						// carried in e.
						mnuFeeds.Show(lvwFeeds, new Point(e.X, e.Y));
					}
				}
			}
			catch (Exception ex)
			{
				Logic.AddDebugLog("Error while event (right click on listview): " + ex.Message, "Preferences", LogType.Error);
			}
		}

		private void mnuFeedsVisitSite_Click(object sender, System.EventArgs e)
		{
			// All three menu handlers act on the ID stored by the last right-click.
			Logic.OpenSiteInBrowser(Logic.GetFeed(_SelectedIdFeed, NewsListView.Latest));
		}

		private void mnuFeedsEdit_Click(object sender, System.EventArgs e)
		{
			UILogic.OpenFeedWindow(_SelectedIdFeed);
		}

		private void mnuFeedsDelete_Click(object sender, System.EventArgs e)
		{
			string sMsg;
			
			DialogResult Response;

			// The <FEED> placeholder in the localized message is replaced with the feed's title.
			sMsg = UILogic.Text.Show("mainTvwDeleteFeedDesc").Replace("<FEED>", Logic.GetFeed(_SelectedIdFeed, NewsListView.Latest).Title);
			// The default is Button2, which is No, so pressing Enter does not delete.
			Response = System.Windows.Forms.MessageBox.Show(sMsg, UILogic.Text.Show("mainTvwDeleteFeedTitle"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button2);

			if (Response == DialogResult.No) return;

			Logic.DeleteFeed(_SelectedIdFeed, NewsListView.Latest);
			// Reloads the whole form to drop the deleted feed from the list. This also resets any
			// unapplied edits on the other tabs.
			this.UpdateUISettings();
		}
		#endregion
	}
}
