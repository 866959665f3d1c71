/*
 * Runs a two-step dialog that adds or edits one feed: step one checks the typed URL against stored
 * feeds and fetches and parses it in the background, and step two takes a display name and saves.
 * The field _Feed is the shared state: it is null for a new feed until a parse succeeds, and it is
 * loaded up front when editing. CompleteParseFeed is the parser's callback and the only place a
 * new feed's data enters the form. Text-change handlers gate the buttons, so any URL edit forces a
 * new verify before OK can be pressed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BeldeRia.NI3;
using BeldeRia.NI3.Objects;
using BeldeRia.NI3.Client;

namespace BeldeRia.NI3.Plugin
{
	public class FeedForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox grpStep1;
		private System.Windows.Forms.Label lblUrl;
		private System.Windows.Forms.TextBox txtUrl;
		private System.Windows.Forms.Button btnStep1;
		private System.Windows.Forms.GroupBox grpStep2;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.PictureBox picXml;
		private System.Windows.Forms.Timer tmrSetFocus;
		/// <summary>
		/// Set from the loaded feed when editing; otherwise it keeps its default of 0.
		/// </summary>
		public int SelectedCategoryId;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Holds the feed that SaveFeed copies its ID, Url and SiteUrl from; it is only replaced by
		/// a successful parse or a save.
		/// </summary>
		private Feed _Feed;
		private System.Windows.Forms.PictureBox picLogo;

		public FeedForm() : this(0)
		{
		}

		public FeedForm(int idFeed)
		{
			Logic.AddDebugLog("Opening Feed window", "Feed", LogType.Debug);			
			InitializeComponent();
			SetWindowPosition();

			// Get Feed if feedId <> 0
			if (idFeed > 0)
			{
				// Only a positive id loads a feed, so both 0 and negative ids open the dialog in
				// add mode.
				_Feed = Logic.GetFeed(idFeed, NewsListView.Latest);
				SelectedCategoryId = _Feed.IdCategory;
			}

			// Runs after the load so the title reads edit rather than add when _Feed was found.
			UpdateUIText();

			// Update Controls
			if (_Feed == null)
			{
				PrepareNewFeed();
			}
			else
			{
				// Assigning the URL fires txtUrl_TextChanged, which disables step two and OK, so
				// the next lines must come after it to enable them again.
				txtUrl.Text = _Feed.Url;
				txtName.Text = _Feed.Title;
				grpStep2.Enabled = true;
				btnOk.Enabled = true;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FeedForm));
			this.grpStep1 = new System.Windows.Forms.GroupBox();
			this.picXml = new System.Windows.Forms.PictureBox();
			this.btnStep1 = new System.Windows.Forms.Button();
			this.txtUrl = new System.Windows.Forms.TextBox();
			this.lblUrl = new System.Windows.Forms.Label();
			this.grpStep2 = new System.Windows.Forms.GroupBox();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lblName = new System.Windows.Forms.Label();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.tmrSetFocus = new System.Windows.Forms.Timer(this.components);
			this.picLogo = new System.Windows.Forms.PictureBox();
			this.grpStep1.SuspendLayout();
			this.grpStep2.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpStep1
			// 
			this.grpStep1.Controls.Add(this.picXml);
			this.grpStep1.Controls.Add(this.btnStep1);
			this.grpStep1.Controls.Add(this.txtUrl);
			this.grpStep1.Controls.Add(this.lblUrl);
			this.grpStep1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpStep1.Location = new System.Drawing.Point(8, 104);
			this.grpStep1.Name = "grpStep1";
			this.grpStep1.Size = new System.Drawing.Size(328, 80);
			this.grpStep1.TabIndex = 0;
			this.grpStep1.TabStop = false;
			this.grpStep1.Text = "Step 1: Enter feed URL";
			// 
			// picXml
			// 
			this.picXml.Image = ((System.Drawing.Image)(resources.GetObject("picXml.Image")));
			this.picXml.Location = new System.Drawing.Point(8, 40);
			this.picXml.Name = "picXml";
			this.picXml.Size = new System.Drawing.Size(31, 14);
			this.picXml.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picXml.TabIndex = 3;
			this.picXml.TabStop = false;
			// 
			// btnStep1
			// 
			this.btnStep1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnStep1.Location = new System.Drawing.Point(248, 48);
			this.btnStep1.Name = "btnStep1";
			this.btnStep1.Size = new System.Drawing.Size(72, 23);
			this.btnStep1.TabIndex = 2;
			this.btnStep1.Text = "Verify";
			this.btnStep1.Click += new System.EventHandler(this.btnStep1_Click);
			// 
			// txtUrl
			// 
			this.txtUrl.Location = new System.Drawing.Point(48, 24);
			this.txtUrl.MaxLength = 225;
			this.txtUrl.Name = "txtUrl";
			this.txtUrl.Size = new System.Drawing.Size(272, 20);
			this.txtUrl.TabIndex = 1;
			this.txtUrl.Text = "";
			this.txtUrl.TextChanged += new System.EventHandler(this.txtUrl_TextChanged);
			// 
			// lblUrl
			// 
			this.lblUrl.Location = new System.Drawing.Point(8, 24);
			this.lblUrl.Name = "lblUrl";
			this.lblUrl.Size = new System.Drawing.Size(40, 16);
			this.lblUrl.TabIndex = 0;
			this.lblUrl.Text = "URL:";
			// 
			// grpStep2
			// 
			this.grpStep2.Controls.Add(this.txtName);
			this.grpStep2.Controls.Add(this.lblName);
			this.grpStep2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpStep2.Location = new System.Drawing.Point(8, 192);
			this.grpStep2.Name = "grpStep2";
			this.grpStep2.Size = new System.Drawing.Size(328, 56);
			this.grpStep2.TabIndex = 1;
			this.grpStep2.TabStop = false;
			this.grpStep2.Text = "Step 2: Define properties";
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(72, 24);
			this.txtName.MaxLength = 200;
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(248, 20);
			this.txtName.TabIndex = 1;
			this.txtName.Text = "";
			this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(8, 24);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(64, 16);
			this.lblName.TabIndex = 0;
			this.lblName.Text = "Name:";
			// 
			// btnOk
			// 
			this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOk.Location = new System.Drawing.Point(176, 256);
			this.btnOk.Name = "btnOk";
			this.btnOk.TabIndex = 2;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(256, 256);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// tmrSetFocus
			// 
			this.tmrSetFocus.Enabled = true;
			this.tmrSetFocus.Interval = 50;
			this.tmrSetFocus.Tick += new System.EventHandler(this.tmrSetFocus_Tick);
			// 
			// picLogo
			// 
			this.picLogo.Image = ((System.Drawing.Image)(resources.GetObject("picLogo.Image")));
			this.picLogo.Location = new System.Drawing.Point(8, 8);
			this.picLogo.Name = "picLogo";
			this.picLogo.Size = new System.Drawing.Size(328, 88);
			this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picLogo.TabIndex = 4;
			this.picLogo.TabStop = false;
			// 
			// FeedForm
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(344, 288);
			this.Controls.Add(this.picLogo);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.grpStep2);
			this.Controls.Add(this.grpStep1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FeedForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Add a feed";
			this.LocationChanged += new System.EventHandler(this.FeedForm_LocationChanged);
			this.grpStep1.ResumeLayout(false);
			this.grpStep2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public void UpdateUIText()
		{
			if (_Feed == null)
			{
				this.Text = UILogic.Text.Show("feedTitleAdd");
			}
			else
			{
				this.Text = UILogic.Text.Show("feedTitleEdit");
			}
			grpStep1.Text = UILogic.Text.Show("feedGrpStep1");
			lblUrl.Text = UILogic.Text.Show("feedUrl");
			btnStep1.Text = UILogic.Text.Show("feedBtnStep1");
			grpStep2.Text = UILogic.Text.Show("feedGrpStep2");
			lblName.Text = UILogic.Text.Show("feedName");
			btnOk.Text = UILogic.Text.Show("genOK");
			btnCancel.Text = UILogic.Text.Show("genCancel");
			Logic.AddDebugLog("Updated UI text using language '" + UILogic.Settings.Language.ToString() + "'", "Feed", LogType.Debug);
		}

		private void SetWindowPosition()
		{
			// Point.Empty means no position was stored, so the designer's CenterScreen start
			// position is kept.
			if (UILogic.Settings.FeedWindowLocation != Point.Empty)
			{
				this.StartPosition = FormStartPosition.Manual;
				this.Location = UILogic.Settings.FeedWindowLocation;
			}
		}

		private void CompleteParseFeed(bool callSuccess, ResponseParserGetContent response)
		{
			// The parser calls back on a worker thread; the form is changed on its own thread.
			if (this.InvokeRequired)
			{
				this.Invoke(new GetContentEventHandler(CompleteParseFeed), new object[] { callSuccess, response });
				return;
			}
			this.Cursor = System.Windows.Forms.Cursors.Default;
			btnStep1.Enabled = true;
			btnCancel.Enabled = true;
			// Any error code other than the three listed counts as success and takes the default
			// branch.
			switch (response.Parser.LastErrorCode)
			{
				case ParserErrorCode.ErrorDownloading:
					System.Windows.Forms.MessageBox.Show(this, UILogic.Text.Show("feedErrorGettingContent"), UILogic.Text.Show("genError"), MessageBoxButtons.OK, MessageBoxIcon.Error);		
					break;
				case ParserErrorCode.ErrorLoadingXml:
					System.Windows.Forms.MessageBox.Show(this, UILogic.Text.Show("feedErrorIncorrectXml"), UILogic.Text.Show("genError"), MessageBoxButtons.OK, MessageBoxIcon.Error);		
					break;
				case ParserErrorCode.EntryUnknown:
					System.Windows.Forms.MessageBox.Show(this, UILogic.Text.Show("feedErrorUnsupportedFormat"), UILogic.Text.Show("genError"), MessageBoxButtons.OK, MessageBoxIcon.Error);		
					break;
				default:
					grpStep2.Enabled = true;
					// Setting the name fires txtName_TextChanged, which enables OK when the parsed
					// title is not blank.
					txtName.Text = response.Parser.Feed.Title;
					// An edited feed keeps its ID, so saving updates it rather than adding a copy.
					if (_Feed != null)
						response.Parser.Feed.ID = _Feed.ID;
					_Feed = response.Parser.Feed;
					break;
			}			
		}

		private void PrepareNewFeed()
		{
			if (System.Windows.Forms.Clipboard.GetDataObject() != null && System.Windows.Forms.Clipboard.GetDataObject().GetDataPresent(System.Windows.Forms.DataFormats.Text))
			{
				string contents = System.Windows.Forms.Clipboard.GetDataObject().GetData(System.Windows.Forms.DataFormats.Text).ToString();
				if (contents.Length > ("http://").Length &&
					contents.Substring(0, ("http://").Length) == "http://")
				{
					txtUrl.Text = contents;
				}			
			}

			if (txtUrl.Text == "")
			{
				txtUrl.Text = "http://";
			}

			grpStep2.Enabled = false;
			btnOk.Enabled = false;
		}

		private void SaveFeed()
		{
			Feed item = new Feed();
			Category category;
			const string strCategory = "Plugin";
			// Every feed saved here goes into the "Plugin" category, which is created on first
			// use.
			category = Logic.GetCategory(strCategory, NewsListView.Latest);
			if (category == null) 
			{
				category = new Category();
				category.Name = strCategory;
				category = Logic.AddCategory(category, NewsListView.Latest);
			}

			item.ID = _Feed.ID;
			item.Title = txtName.Text;
			item.Url = _Feed.Url;
			item.SiteUrl = _Feed.SiteUrl;
			item.IdCategory = category.ID;
			
			// An ID of 0 marks a feed that was never stored, so it is added; any other ID updates
			// the stored record.
			if (_Feed.ID == 0)
			{
				_Feed = Logic.AddFeed(item, NewsListView.Latest);            
			}
			else
			{
				_Feed = Logic.UpdateFeed(item, NewsListView.Latest);
			}
			Logic.AddDebugLog("Added feed " + _Feed.Url, "Feed", LogType.Debug);
		}

		#region Events
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
			Logic.AddDebugLog("Form closed", "Feed", LogType.Debug);
		}

		private void FeedForm_LocationChanged(object sender, System.EventArgs e)
		{
			// Minimized or maximized positions are not stored, so the next SetWindowPosition
			// reopens at a normal location.
			if (this.WindowState == System.Windows.Forms.FormWindowState.Normal)
			{
				UILogic.Settings.FeedWindowLocation = this.Location;
			}
		}

		private void tmrSetFocus_Tick(object sender, System.EventArgs e)
		{
			// The timer starts enabled with a 50 ms interval and turns itself off on its first
			// tick, so the focus is set only once, shortly after the form appears.
			txtUrl.Focus();
			tmrSetFocus.Enabled = false;
		}

		private void btnStep1_Click(object sender, System.EventArgs e)
		{
			string url = Helper.UrlWithoutMyRssCache(txtUrl.Text.Trim());
			// Check if URL has changed
			if (_Feed == null || _Feed.Url != url)
			{
				// Check if Feed already exist in database
				Feed existingFeed = Logic.GetFeed(url, NewsListView.Latest);
				if (existingFeed != null) 
				{
					System.Windows.Forms.MessageBox.Show(this, UILogic.Text.Show("feedErrorAlreadyExist"), UILogic.Text.Show("genError"), MessageBoxButtons.OK, MessageBoxIcon.Error);		
					return;
				}
			}

			// Run verify
			btnStep1.Enabled = false;
            // Both buttons stay disabled until CompleteParseFeed enables them again, so the dialog
            // cannot be verified twice or closed while the fetch runs.
            btnCancel.Enabled = false;
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			Parser parser = new Parser();
			parser.Url = url;                    
			parser.GetContentCompleted += new BeldeRia.NI3.Client.GetContentEventHandler(CompleteParseFeed);
			parser.BeginGetContent();            
		}

		private void txtUrl_TextChanged(object sender, System.EventArgs e)
		{
			btnStep1.Enabled = (txtUrl.Text.Length >= ("http://").Length + 1);
			grpStep2.Enabled = false;
			btnOk.Enabled = false;
		}

		private void txtName_TextChanged(object sender, System.EventArgs e)
		{
			// A name made only of spaces keeps OK disabled.
			btnOk.Enabled = (txtName.Text.Trim().Length != 0);
		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			SaveFeed();
			// Save settings
			UILogic.SaveSettingsToDisk();		
			Logic.SaveSettingsToDisk();
			this.Close();
			UILogic.UpdateAllDynamicUI();
			UILogic.Settings.PreferencesHaveChanged = true;
			Logic.AddDebugLog("Form closed", "Feed", LogType.Debug);
		}
		#endregion
	}
}
