/*
 * Lets the user query a feed directory web service for the latest, most popular or keyword-matched
 * feeds, shows the results as tick boxes and subscribes the ticked ones. A search disables OK and
 * Search and starts an asynchronous call. FindFeedsCompleted then copies any results into
 * _FeedListFound, and UpdateFeedList rebuilds the list from that collection. Each list item
 * carries its Feed in Tag, which the Visit site menu and AddSelectedFeeds read back. OK adds the
 * new ticked feeds to a category named Plugin, saves settings and closes, while the window
 * position is written to UILogic.Settings as the form moves.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Xceed.SmartUI.Controls.CheckedListBox;

using BeldeRia.NI3.Client;
using BeldeRia.NI3.Objects;

#endregion

namespace BeldeRia.NI3.Plugin
{
    public class FindFeedsForm : System.Windows.Forms.Form
    {
        #region Controls
        private System.Windows.Forms.PictureBox picLogo;
        private System.Windows.Forms.GroupBox grpInfo;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.GroupBox grpSearch;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.RadioButton optSearchLatest;
        private System.Windows.Forms.RadioButton optSearchKeyword;
        private System.Windows.Forms.TextBox txtKeyword;
        private System.Windows.Forms.Button btnSearch;
        private Xceed.SmartUI.Controls.CheckedListBox.SmartCheckedListBox smartFeeds;
        private System.Windows.Forms.ContextMenu mnuFeed;
        private System.Windows.Forms.MenuItem mnuFeedVisitSite;
        private System.Windows.Forms.RadioButton optSearchPopular;
        private System.ComponentModel.IContainer components;
        #endregion


        #region Variables and properties
        /// <summary>
        /// Results currently held; UpdateFeedList draws the list only from this collection, so it
        /// must be filled before that call.
        /// </summary>
        private FeedCollection _FeedListFound = new FeedCollection();
        #endregion


        #region Constructor
        /// <summary>
        /// InitializeComponent must run first, since SetWindowPosition and UpdateUIText write to
        /// the controls and StartPosition it creates; SetWindowPosition then overrides the
        /// CenterScreen start it sets.
        /// </summary>
        public FindFeedsForm()
        {
            Logic.AddDebugLog("Opening Find Feeds window", "FindFeeds", LogType.Debug);
            Xceed.SmartUI.Licenser.LicenseKey = "YOUR-SMARTUI-LICENSE-KEY";
            InitializeComponent();
            SetWindowPosition();
            UpdateUIText();
        }
        #endregion


        #region Dispose method
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region InitializeComponent
        /// <summary>
        /// Designer layout: Latest is checked by default, the keyword box starts disabled, Enter
        /// triggers Search rather than OK through AcceptButton, and Escape triggers Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FindFeedsForm));
            this.picLogo = new System.Windows.Forms.PictureBox();
            this.grpInfo = new System.Windows.Forms.GroupBox();
            this.lblInfo = new System.Windows.Forms.Label();
            this.grpSearch = new System.Windows.Forms.GroupBox();
            this.optSearchPopular = new System.Windows.Forms.RadioButton();
            this.smartFeeds = new Xceed.SmartUI.Controls.CheckedListBox.SmartCheckedListBox(this.components);
            this.btnSearch = new System.Windows.Forms.Button();
            this.txtKeyword = new System.Windows.Forms.TextBox();
            this.optSearchKeyword = new System.Windows.Forms.RadioButton();
            this.optSearchLatest = new System.Windows.Forms.RadioButton();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.mnuFeed = new System.Windows.Forms.ContextMenu();
            this.mnuFeedVisitSite = new System.Windows.Forms.MenuItem();
            this.grpInfo.SuspendLayout();
            this.grpSearch.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.smartFeeds)).BeginInit();
            this.SuspendLayout();
            // 
            // picLogo
            // 
            this.picLogo.Image = ((System.Drawing.Image)(resources.GetObject("picLogo.Image")));
            this.picLogo.Location = new System.Drawing.Point(7, 8);
            this.picLogo.Name = "picLogo";
            this.picLogo.Size = new System.Drawing.Size(328, 88);
            this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picLogo.TabIndex = 5;
            this.picLogo.TabStop = false;
            // 
            // grpInfo
            // 
            this.grpInfo.Controls.Add(this.lblInfo);
            this.grpInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.grpInfo.Location = new System.Drawing.Point(8, 96);
            this.grpInfo.Name = "grpInfo";
            this.grpInfo.Size = new System.Drawing.Size(328, 64);
            this.grpInfo.TabIndex = 6;
            this.grpInfo.TabStop = false;
            // 
            // lblInfo
            // 
            this.lblInfo.Location = new System.Drawing.Point(8, 16);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(312, 40);
            this.lblInfo.TabIndex = 0;
            this.lblInfo.Text = "Use this form to search for feeds to add to News Interceptor.";
            // 
            // grpSearch
            // 
            this.grpSearch.Controls.Add(this.optSearchPopular);
            this.grpSearch.Controls.Add(this.smartFeeds);
            this.grpSearch.Controls.Add(this.btnSearch);
            this.grpSearch.Controls.Add(this.txtKeyword);
            this.grpSearch.Controls.Add(this.optSearchKeyword);
            this.grpSearch.Controls.Add(this.optSearchLatest);
            this.grpSearch.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.grpSearch.Location = new System.Drawing.Point(8, 168);
            this.grpSearch.Name = "grpSearch";
            this.grpSearch.Size = new System.Drawing.Size(328, 232);
            this.grpSearch.TabIndex = 7;
            this.grpSearch.TabStop = false;
            this.grpSearch.Text = "Search for feeds";
            // 
            // optSearchPopular
            // 
            this.optSearchPopular.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.optSearchPopular.Location = new System.Drawing.Point(8, 40);
            this.optSearchPopular.Name = "optSearchPopular";
            this.optSearchPopular.Size = new System.Drawing.Size(312, 24);
            this.optSearchPopular.TabIndex = 6;
            this.optSearchPopular.Text = "Find most popular feeds";
            // 
            // smartFeeds
            // 
            this.smartFeeds.Location = new System.Drawing.Point(8, 96);
            this.smartFeeds.Name = "smartFeeds";
            this.smartFeeds.Size = new System.Drawing.Size(312, 128);
            this.smartFeeds.TabIndex = 5;
            this.smartFeeds.Text = "smartFeeds";
            this.smartFeeds.MouseDown += new System.Windows.Forms.MouseEventHandler(this.smartFeeds_MouseDown);
            // 
            // btnSearch
            // 
            this.btnSearch.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnSearch.Location = new System.Drawing.Point(248, 64);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(72, 23);
            this.btnSearch.TabIndex = 4;
            this.btnSearch.Text = "Search";
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // txtKeyword
            // 
            this.txtKeyword.Enabled = false;
            this.txtKeyword.Location = new System.Drawing.Point(80, 64);
            this.txtKeyword.MaxLength = 30;
            this.txtKeyword.Name = "txtKeyword";
            this.txtKeyword.Size = new System.Drawing.Size(152, 20);
            this.txtKeyword.TabIndex = 3;
            this.txtKeyword.Text = "";
            // 
            // optSearchKeyword
            // 
            this.optSearchKeyword.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.optSearchKeyword.Location = new System.Drawing.Point(8, 64);
            this.optSearchKeyword.Name = "optSearchKeyword";
            this.optSearchKeyword.Size = new System.Drawing.Size(72, 24);
            this.optSearchKeyword.TabIndex = 2;
            this.optSearchKeyword.Text = "Keyword:";
            this.optSearchKeyword.CheckedChanged += new System.EventHandler(this.optSearchKeyword_CheckedChanged);
            // 
            // optSearchLatest
            // 
            this.optSearchLatest.Checked = true;
            this.optSearchLatest.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.optSearchLatest.Location = new System.Drawing.Point(8, 16);
            this.optSearchLatest.Name = "optSearchLatest";
            this.optSearchLatest.Size = new System.Drawing.Size(312, 24);
            this.optSearchLatest.TabIndex = 1;
            this.optSearchLatest.TabStop = true;
            this.optSearchLatest.Text = "Find latest feeds added";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(256, 408);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOk.Location = new System.Drawing.Point(176, 408);
            this.btnOk.Name = "btnOk";
            this.btnOk.TabIndex = 8;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // mnuFeed
            // 
            this.mnuFeed.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuFeedVisitSite});
            // 
            // mnuFeedVisitSite
            // 
            this.mnuFeedVisitSite.Index = 0;
            this.mnuFeedVisitSite.Text = "Visit site";
            this.mnuFeedVisitSite.Click += new System.EventHandler(this.mnuFeedVisitSite_Click);
            // 
            // FindFeedsForm
            // 
            this.AcceptButton = this.btnSearch;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(342, 440);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.btnCancel,
            this.btnOk,
            this.grpSearch,
            this.grpInfo,
            this.picLogo});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FindFeedsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Find Feeds";
            this.LocationChanged += new System.EventHandler(this.FindFeedsForm_LocationChanged);
            this.grpInfo.ResumeLayout(false);
            this.grpSearch.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.smartFeeds)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion


        #region UI text
        /// <summary>
        /// Replaces the designer texts with strings looked up by key in the current UI language.
        /// </summary>
        public void UpdateUIText()
        {
            // Set text on form
            this.Text = UILogic.Text.Show("findFeedsTitle");
            lblInfo.Text = UILogic.Text.Show("findFeedsInfo");
            grpSearch.Text = UILogic.Text.Show("findFeedsGrpSearch");
            optSearchLatest.Text = UILogic.Text.Show("findFeedsOptLatest");
            optSearchKeyword.Text = UILogic.Text.Show("findFeedsOptKeyword");
            optSearchPopular.Text = UILogic.Text.Show("findFeedsOptPopular");
            btnSearch.Text = UILogic.Text.Show("findFeedsBtnSearch");
            btnOk.Text = UILogic.Text.Show("genOK");
            btnCancel.Text = UILogic.Text.Show("genCancel");
            Logic.AddDebugLog("Updated UI text using language '" + UILogic.Settings.Language.ToString() + "'", "FindFeeds", LogType.Debug);
        }
        #endregion


        #region Window position
        private void SetWindowPosition()
        {
            // Point.Empty, that is (0,0), means no stored position, so the form keeps its centred
            // start; a window saved exactly at (0,0) therefore also opens centred.
            if(UILogic.Settings.FindFeedsWindowLocation != System.Drawing.Point.Empty)
            {
                // Manual is needed, otherwise Windows Forms ignores Location when the form is
                // shown.
                this.StartPosition = FormStartPosition.Manual;
                this.Location = UILogic.Settings.FindFeedsWindowLocation;
            }
        }
        #endregion


        #region Set source for feed list
        /// <summary>
        /// Appends the given feeds in reverse order to whatever is already held, without clearing:
        /// a list [A, B, C] is added as C, B, A, and the list is then redrawn.
        /// </summary>
        public void AddFeedList(FeedCollection feedList)
        {
            for(int i = feedList.Count-1; i > -1; i--)
                _FeedListFound.Add(feedList[i]);

            UpdateFeedList();
        }
        #endregion


        #region Start finding feeds
        private void StartFindFeeds()
        {
            // What is checked?
            Objects.WebServiceFindFeedsType searchType = Objects.WebServiceFindFeedsType.LatestAdded;
            string keyword = "";

            // If no option were checked, the initial Latest stays; a keyword is sent only for a
            // keyword search.
            if(optSearchLatest.Checked)
                searchType = Objects.WebServiceFindFeedsType.LatestAdded;
            else if (optSearchPopular.Checked)
                searchType = Objects.WebServiceFindFeedsType.MostPopular;
            else if(optSearchKeyword.Checked)
            {
                searchType = Objects.WebServiceFindFeedsType.SearchByKeyword;
                // Trim makes a keyword of only spaces, such as "   ", empty, so the search falls
                // back to Latest with an empty keyword.
                keyword = txtKeyword.Text.Trim();

                // No keyword, return to latest
                if(keyword.Length == 0)
                    searchType = Objects.WebServiceFindFeedsType.LatestAdded;
            }

            // Start web service
            this.Cursor = Cursors.WaitCursor;
            // OK and Search stay disabled until FindFeedsCompleted re-enables them, so neither a
            // second search nor OK can start while a call is in progress.
            btnOk.Enabled = false;
            btnSearch.Enabled = false;
            // A new WebServicesLogic and handler are made per search, and results come back
            // through the FindFeedsCompleted event rather than a return value; the last feed id
            // received is sent from the settings.
            WebServicesLogic wsLogic= new WebServicesLogic();
            wsLogic.FindFeedsCompleted += new FindFeedsEventHandler(FindFeedsCompleted);
            wsLogic.FindFeeds(searchType, keyword, Logic.Settings.LastFeedIdReceived);
        }
        #endregion


        #region Find feeds completed
        /// <summary>
        /// Controls are restored first on every outcome. On success with results, the held list is
        /// replaced and the list control redrawn; on success with zero results, the previous
        /// results stay on screen and a notice is shown; a failed call or any other error code
        /// shows a generic error and is logged.
        /// </summary>
        private void FindFeedsCompleted(bool callSuccess, ResponseFindFeeds response)
        {
            // The web service calls back on a worker thread; the form is changed on its own thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new FindFeedsEventHandler(FindFeedsCompleted), new object[] { callSuccess, response });
                return;
            }
            this.Cursor = Cursors.Default;
            btnOk.Enabled = true;
            btnSearch.Enabled = true;

            // callSuccess is tested first, so response is read only when the call itself
            // succeeded.
            if(callSuccess && response.ErrorCode == Objects.WebServiceErrorCode.NoError)
            {
                if(response.FeedList.Count > 0)
                {
                    // Set found feeds
                    _FeedListFound.Clear();
                    // After this copy, Control.Invoke runs UpdateFeedList on the thread that owns
                    // the form, which is already this one.
                    for(int i=0; i < response.FeedList.Count; i++)
                        _FeedListFound.Add(response.FeedList[i]);

                    // Update UI
                    this.Invoke( new MethodInvoker(UpdateFeedList) );
                }
                else
                    MessageBox.Show(this,
                        UILogic.Text.Show("findFeedsNoResultDesc"),
                        UILogic.Text.Show("findFeedsNoResultTitle"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(this,
                    UILogic.Text.Show("genWebServiceCallError"),
                    UILogic.Text.Show("genError"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);

                Logic.AddDebugLog("Error while trying to find feeds", "Main", LogType.Error);
            }
        }
        #endregion


        #region Update feed list
        /// <summary>
        /// Rebuilds the list between SuspendUpdate and ResumeUpdate so it repaints once. A feed
        /// whose Url is already subscribed is shown ticked, and AddSelectedFeeds later skips it, so
        /// a ticked existing feed is never added twice.
        /// </summary>
        private void UpdateFeedList()
        {
            this.smartFeeds.SuspendUpdate();
            this.smartFeeds.Items.Clear();

            for(int i=0; i < _FeedListFound.Count; i++)
            {
                // Check if we already have the feed
                bool alreadyHaveFeed = false;
                if(Logic.GetFeed(_FeedListFound[i].Url, Objects.NewsListView.Latest) != null)
                    alreadyHaveFeed = true;

                // Add feed to list control
                CheckedListBoxItem smartFeed = new CheckedListBoxItem();
                smartFeed.Text = _FeedListFound[i].Title;
                smartFeed.Tag = _FeedListFound[i];
                // The tooltip shows the description, then the Url on a second line.
                smartFeed.ToolTipText = _FeedListFound[i].Description + Environment.NewLine + _FeedListFound[i].Url;
                smartFeed.Checked = alreadyHaveFeed; // Make checked if we already have it
                this.smartFeeds.Items.Add(smartFeed);
            }

            this.smartFeeds.ResumeUpdate();
        }
        #endregion
        

        #region Visit site
        /// <summary>
        /// Opens the site of the selected item's feed; nothing happens with no selection or when
        /// Tag holds no Feed.
        /// </summary>
        private void SelectedFeedVisitSite()
        {
            if(this.smartFeeds.SelectedItem != null)
            {
                Objects.Feed feed = this.smartFeeds.SelectedItem.Tag as Objects.Feed;
                if(feed != null)
                    Logic.OpenSiteInBrowser(feed);
            }
        }
        #endregion


        #region Add selected feeds
        private void AddSelectedFeeds()
        {
            // Category
            Objects.Category addCat = new Objects.Category();
            addCat.Name = "Plugin";
            // The returned category is kept because its ID is what each new feed is linked to, so
            // it must be added before the loop.
            addCat = Logic.AddCategory(addCat, Objects.NewsListView.Latest);

            // Feeds
            for(int i=0; i < smartFeeds.Items.Count; i++)
            {
                CheckedListBoxItem cItem = smartFeeds.Items[i] as CheckedListBoxItem;

                if(cItem.Checked)
                {
                    Objects.Feed feed = cItem.Tag as Objects.Feed;

                    // Only ticked feeds whose Url is not yet subscribed are added, so feeds
                    // pre-ticked by UpdateFeedList are passed over.
                    if(Logic.GetFeed(feed.Url, NI3.Objects.NewsListView.Latest) == null)
                    {
                        // Make sure default values are set
                        feed.ID = 0;
                        // These fields are changed on the same Feed object that the item's Tag and
                        // _FeedListFound hold.
                        feed.IdCategory = addCat.ID;
                        
                        // Add feed
                        feed = Logic.AddFeed(feed, Objects.NewsListView.Latest);
                    }
                }
            }
        }
        #endregion


        #region Cancel
        /// <summary>
        /// Nothing is added or saved to disk here; the form just closes.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
            Logic.AddDebugLog("Form closed", "FindFeeds", LogType.Debug);
        }
        #endregion


        #region Window has been moved
        /// <summary>
        /// Only a Normal window's position is stored, so a minimized or maximized location is never
        /// remembered; SetWindowPosition reads it on the next open.
        /// </summary>
        private void FindFeedsForm_LocationChanged(object sender, System.EventArgs e)
        {
            if(this.WindowState == FormWindowState.Normal)
                UILogic.Settings.FindFeedsWindowLocation = this.Location;
        }
        #endregion


        #region Keyword or latest
        /// <summary>
        /// The keyword box is editable only while the keyword option is checked.
        /// </summary>
        private void optSearchKeyword_CheckedChanged(object sender, System.EventArgs e)
        {
            txtKeyword.Enabled = optSearchKeyword.Checked;
        }
        #endregion


        #region Search
        private void btnSearch_Click(object sender, System.EventArgs e)
        {
            StartFindFeeds();
        }
        #endregion


        #region Visit site (mnu)
        private void mnuFeedVisitSite_Click(object sender, System.EventArgs e)
        {
            SelectedFeedVisitSite();
        }
        #endregion


        #region Mouse down on list view
        /// <summary>
        /// Right-click shows the Visit site menu only when the pointer is over an item. The menu
        /// then acts on SelectedItem, which this handler sets to that item. Exceptions are caught
        /// and logged so they do not leave the event.
        /// </summary>
        private void smartFeeds_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Right)
                {
                    SmartCheckedListBox listBox = sender as SmartCheckedListBox;
                    if (listBox != null)
                    {
                        CheckedListBoxItem listItem = listBox.GetItemAtPoint(new Point(e.X, e.Y)) as CheckedListBoxItem;
                        if (listItem != null)
                        {
                            listBox.SelectedItem = listItem;
                            this.mnuFeed.Show(listBox, new Point(e.X, e.Y));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logic.AddDebugLog("Error while event (right click on cell): " + ex.Message, "Main", LogType.Error);
            }
        }
        #endregion


        #region OK
        /// <summary>
        /// Feeds are added before both settings saves, so the saves run after the additions; the UI
        /// refresh and the PreferencesHaveChanged flag follow once the form is closed.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            // Save feeds
            AddSelectedFeeds();

            // Save settings
            UILogic.SaveSettingsToDisk();
            Logic.SaveSettingsToDisk();

            // Close form
            this.Close();

            // Update dynamic UI
            UILogic.UpdateAllDynamicUI();
            UILogic.Settings.PreferencesHaveChanged = true;

            Logic.AddDebugLog("Form closed", "FindFeeds", LogType.Debug);
        }
        #endregion
    }
}
