/*
 * Keeps the client's whole in-memory model of categories, feeds and news items as static state,
 * split into a Latest and a Favorite set of three collections each, and provides the add, update,
 * lookup and delete methods on them. Items point at each other by integer IDs drawn from shared
 * counters, while categories and feeds also hold child lists, so the add, update and delete
 * methods keep both sides in step. Settings are kept in the current user's registry, and the model
 * is kept in an XML .nix file under the user's application data folder; the same file format, plus
 * OPML, serves import and export. The Latest news list can also be written as RSS 2.0 and rendered
 * to an HTML page through an XSL file. Debug log entries are collected whenever Settings allow it.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

using BeldeRia.NI3.Objects;

namespace BeldeRia.NI3.Client
{
    /// <summary>
    /// All members are static, so every caller in the process shares one model, one settings object
    /// and one log; Clear resets all of them.
    /// </summary>
    public sealed class Logic
    {
        #region Declarations

        /// <summary>
        /// Next log entry ID; it advances only when an entry is actually recorded, so IDs in
        /// LogList stay consecutive.
        /// </summary>
        private static int _CurrentIdLog = 1;
        /// <summary>
        /// The category, feed and news counters start at 1, only increase, and are shared by the
        /// Latest and Favorite views, so an ID is unique across both; the loaders treat IdCategory
        /// or IdFeed 0 as an unresolved reference, which works because 0 is not issued.
        /// </summary>
        private static int _CurrentIdCategory = 1;
        private static int _CurrentIdFeed = 1;
        private static int _CurrentIdNews = 1;

        /// <summary>
        /// Latest set: feeds point at a category through IdCategory and news at a feed through
        /// IdFeed, and the FeedList of a category and the NewsList of a feed mirror those links as
        /// the add, update and delete methods below maintain them.
        /// </summary>
        private static CategoryCollection _LatestCategoryList = new CategoryCollection();
        private static FeedCollection _LatestFeedList = new FeedCollection();
        private static NewsCollection _LatestNewsList = new NewsCollection();

        /// <summary>
        /// Favorite set, same shape; a view of Favorite selects these collections, and any other
        /// view value selects neither set, so the local list variables inside the methods below
        /// stay null.
        /// </summary>
        private static CategoryCollection _FavoriteCategoryList = new CategoryCollection();
        private static FeedCollection _FavoriteFeedList = new FeedCollection();
        private static NewsCollection _FavoriteNewsList = new NewsCollection();

        /// <summary>
        /// Clear replaces this with a fresh instance, so code should read Logic.Settings each time
        /// instead of keeping the reference.
        /// </summary>
        public static AppSettings Settings = new AppSettings();
        /// <summary>
        /// Grows by one entry per recorded AddDebugLog call; no method in this class trims it, and
        /// Clear swaps in a new collection.
        /// </summary>
        public static LogCollection LogList = new LogCollection();

        #endregion

        /// <summary>
        /// Records nothing, and does not advance the log ID, while Settings.EnableLogs is false;
        /// LoadSettingsFromDisk sets that flag, so whether messages during loading are kept depends
        /// on the value it has at that moment.
        /// </summary>
        public static void AddDebugLog(string description, string source, LogType type)
        {
            if (Settings.EnableLogs)
            {
                // The entry is stamped with local time from DateTime.Now and takes the counter
                // value before the increment, so the first entry gets ID 1.
                Log aLog = new Log(_CurrentIdLog++, description, System.DateTime.Now, source, type);
                LogList.Add(aLog);

                // Writing to the file is a second switch that only matters while EnableLogs is on;
                // the entry goes into LogList either way.
                if (Settings.SaveLogsToFile)
                {
                    SaveDebugLogToFile(aLog);
                }
            }
        }

        /// <summary>
        /// Writes one text line per entry: the date, then the type and source inside brackets, then
        /// the description, e.g. an error from Logic reads "&lt;date&gt; [Error Logic]
        /// &lt;message&gt;".
        /// </summary>
        private static void SaveDebugLogToFile(Log log)
        {
            // Application.StartupPath is the folder of the running executable, so the log file
            // sits next to it and writing it needs write access to that folder.
            string saveFile = Application.StartupPath + "\\" + Settings.FILE_DEBUG;
            string newLogContent = log.DateCreated.ToString() + " [" + log.Type.ToString() + " " + log.Source + "] " + log.Description + Environment.NewLine;
            Helper.SaveTextFile(saveFile, newLogContent, true);
        }

        /// <summary>
        /// Writes one string value under the application key in HKEY_CURRENT_USER and reports
        /// success; any exception, including access errors, is swallowed and turns into false.
        /// </summary>
        public static bool SaveKeyToRegistry(string subKey, string newValue)
        {
            bool resultBool = false;
            RegistryKey regKey = null;

            try
            {
                // CreateSubKey opens the key for writing and creates it, along with missing parent
                // keys, when it does not exist yet; the key it returns is what finally closes.
                regKey = Registry.CurrentUser.CreateSubKey(Settings.APP_REGISTRY_PATH);

                if (regKey == null)
                {
                    throw new Exception("Can't get registry path.");
                }

                // A string passed to SetValue is stored as a REG_SZ value, so every setting is
                // kept as text and parsed back by LoadSettingsFromDisk.
                regKey.SetValue(subKey, newValue);
                resultBool = true;
            }
            catch
            {
                resultBool = false;
            }
            finally
            {
                // Runs on both the success and the error path; regKey is still null when
                // CreateSubKey itself threw.
                if (regKey != null)
                    regKey.Close();
            }

            return resultBool;
        }

        /// <summary>
        /// Returns the stored string, or defaultValue when the name is absent or anything fails, so
        /// the caller cannot tell a stored value from a fallback.
        /// </summary>
        public static string LoadKeyFromRegistry(string subKey, string defaultValue)
        {
            string resultString = "";
            RegistryKey regKey = null;

            try
            {
                // CreateSubKey is used for reading as well, so the very first load already creates
                // the empty application key.
                regKey = Registry.CurrentUser.CreateSubKey(Settings.APP_REGISTRY_PATH);

                if (regKey == null)
                {
                    throw new Exception("Can't get registry path.");
                }

                // GetValue returns defaultValue for a missing name, and ToString turns any stored
                // type into text, e.g. a DWORD value of 5 comes back as "5".
                resultString = regKey.GetValue(subKey, defaultValue).ToString();
            }
            catch
            {
                resultString = defaultValue;
            }
            finally
            {
                if (regKey != null)
                    regKey.Close();
            }

            return resultString;
        }


        /// <summary>
        /// Retrieve all setting values from registry and disk and return whether it succeeded
        /// </summary>
        public static bool LoadSettingsFromDisk()
        {
            // Reads the settings in a fixed order inside one try block: the first value that
            // cannot be parsed, e.g. "yes" stored for a bool or "abc" for an int, throws, the
            // method returns false, and that setting and every one after it keep their previous
            // values.
            string loadedValue;

            try
            {
                #region Registry Retrieve

                // Defaults are written as bool.ToString() so an absent value parses back cleanly;
                // false.ToString() is "False", which bool.Parse accepts without regard to case.
                loadedValue = Logic.LoadKeyFromRegistry("workOffline", false.ToString());
                Settings.WorkOffline = bool.Parse(loadedValue);

                loadedValue = Logic.LoadKeyFromRegistry("firstTimeRun", true.ToString());
                Settings.FirstTimeRun = bool.Parse(loadedValue);

                loadedValue = Logic.LoadKeyFromRegistry("enableLogs", false.ToString());
                // From here on AddDebugLog follows the stored enableLogs value, which decides
                // whether the success or error message at the end of this method is recorded at
                // all.
                Settings.EnableLogs = bool.Parse(loadedValue);

                loadedValue = Logic.LoadKeyFromRegistry("saveLogsToFile", false.ToString());
                Settings.SaveLogsToFile = bool.Parse(loadedValue);

                loadedValue = Logic.LoadKeyFromRegistry("useProxy", false.ToString());
                Settings.UseProxy = bool.Parse(loadedValue);

                loadedValue = Logic.LoadKeyFromRegistry("proxyAddress", "");
                Settings.ProxyAddress = loadedValue;

                loadedValue = Logic.LoadKeyFromRegistry("proxyPort", "");
                Settings.ProxyPort = loadedValue;

                loadedValue = Logic.LoadKeyFromRegistry("proxyUser", "");
                Settings.ProxyUser = loadedValue;

                loadedValue = Logic.LoadKeyFromRegistry("proxyPassword", "");
                // The registry holds the password in the form produced by Helper.EncryptString in
                // SaveSettingsToDisk; it is decrypted here before it is assigned.
                Settings.ProxyPassword = Helper.DecryptString(loadedValue);

                // When no guid is stored, a newly generated one is used; it is only written to the
                // registry once SaveSettingsToDisk runs, so until then each load produces a
                // different value.
                loadedValue = Logic.LoadKeyFromRegistry("guid", Helper.GenerateUniqueGuid());
                Settings.Guid = loadedValue;

                // int.Parse uses the current culture and throws on empty or non-numeric text,
                // which ends the load as described above.
                loadedValue = Logic.LoadKeyFromRegistry("lastFeedIdReceived", "0");
                Settings.LastFeedIdReceived = int.Parse(loadedValue);

                loadedValue = Logic.LoadKeyFromRegistry("newsListMaxItems", "1000");
                // Defaults to 1000; VerifyNewsListLength is the method that cuts a news list down
                // to a given maximum.
                Settings.NewsListMaxItems = int.Parse(loadedValue);

                // The model file lives in a vendor and product subfolder of the user's application
                // data path; the concatenation only yields a valid path if
                // GetUserApplicationDataPath ends with a separator.
                string appDataFolder = Helper.GetUserApplicationDataPath() + "BeldeRia Technologies\\" + Settings.PRODUCT_NAME + "\\";
                // The boolean result is ignored: a missing or unreadable config.nix is only logged
                // by LoadSettingObjectsFromDisk and this method still returns true. Loaded objects
                // are added to whatever the lists already hold.
                LoadSettingObjectsFromDisk(appDataFolder + "config.nix");

                #endregion
            }
            catch (Exception ex)
            {
                Logic.AddDebugLog("Error while loading settings from disk: " + ex.Message, "Logic", LogType.Error);
                return false;
            }

            Logic.AddDebugLog("Loaded settings from disk.", "Logic", LogType.Debug);
            return true;
        }

        /// <summary>
        /// Save all setting values to a registry entry path
        /// </summary>
        public static void SaveSettingsToDisk()
        {
            #region Registry save

            //Simple settings
            Logic.SaveKeyToRegistry("workOffline", Settings.WorkOffline.ToString());
            // Each value is written as its ToString text, the same text LoadSettingsFromDisk
            // parses back, e.g. true becomes "True" and an int of 1000 becomes "1000"; the boolean
            // results of the writes are not checked.
            Logic.SaveKeyToRegistry("firstTimeRun", Settings.FirstTimeRun.ToString());
            Logic.SaveKeyToRegistry("enableLogs", Settings.EnableLogs.ToString());
            Logic.SaveKeyToRegistry("saveLogsToFile", Settings.SaveLogsToFile.ToString());
            Logic.SaveKeyToRegistry("useProxy", Settings.UseProxy.ToString());
            Logic.SaveKeyToRegistry("proxyAddress", Settings.ProxyAddress.ToString());
            Logic.SaveKeyToRegistry("proxyPort", Settings.ProxyPort.ToString());
            Logic.SaveKeyToRegistry("proxyUser", Settings.ProxyUser.ToString());
            // Stored encrypted through Helper.EncryptString; LoadSettingsFromDisk reverses this
            // with Helper.DecryptString.
            Logic.SaveKeyToRegistry("proxyPassword", Helper.EncryptString(Settings.ProxyPassword.ToString()));
            Logic.SaveKeyToRegistry("guid", Settings.Guid.ToString());
            Logic.SaveKeyToRegistry("lastFeedIdReceived", Settings.LastFeedIdReceived.ToString());
            Logic.SaveKeyToRegistry("newsListMaxItems", Settings.NewsListMaxItems.ToString());

            // This must build the same folder LoadSettingsFromDisk reads from, otherwise the saved
            // objects are not found on the next start.
            string appDataFolder = Helper.GetUserApplicationDataPath() + "BeldeRia Technologies\\" + Settings.PRODUCT_NAME + "\\";

            // CreateDirectory creates every missing level and does nothing if the folder already
            // exists, so the save below has a target folder on a first run.
            Directory.CreateDirectory(appDataFolder);
            // Save errors are caught and logged inside SaveSettingObjectsToDisk; its result is not
            // passed on, and the message below is logged regardless.
            SaveSettingObjectsToDisk(appDataFolder + "config.nix");

            #endregion

            Logic.AddDebugLog("Saved settings to disk.", "Logic", LogType.Debug);
        }

        /// <summary>
        /// Save all feeds, categories and news to disk in an XML format. Sort of like an OPML
        /// but not standardized. Uses a ".nix" file extension.
        /// </summary>
        private static bool SaveSettingObjectsToDisk(string file)
        {
            // Builds the whole document in memory and writes it with one Save call at the end, so
            // an exception while building leaves an existing file untouched and returns false
            // after a log entry.
            XmlDocument xmlDoc = null;
            XmlDeclaration xmlDeclaration = null;
            XmlNode root = null, commandsNode = null, newNode = null;
            XmlAttribute newAttribute;

            try
            {
                xmlDoc = new XmlDocument();
                // XmlDocument.Save takes the file's encoding from this declaration.
                xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "iso-8859-1", "");
                xmlDoc.AppendChild(xmlDeclaration);
                root = xmlDoc.CreateNode(XmlNodeType.Element, "NewsInterceptorXML", "");
                xmlDoc.AppendChild(root);
                newAttribute = xmlDoc.CreateAttribute("", "version", null);
                // LoadSettingObjectsFromDisk accepts no version value other than the string 3.0.
                newAttribute.Value = "3.0";
                root.Attributes.Append(newAttribute);

                // All items are flat children of commands, each carrying its view as the integer
                // tab attribute; nothing is nested, and links between items are written as names
                // and URLs.
                commandsNode = xmlDoc.CreateNode(XmlNodeType.Element, "commands", "");
                root.AppendChild(commandsNode);

                // Write order matters for reading back: categories first, then feeds that name
                // their category, then news that name their feed by URL, because LoadNodeNews can
                // only resolve a feed added earlier in the file. The Latest set is written in full
                // before the Favorite set.
                for (int i = 0; i < _LatestCategoryList.Count; i++)
                {
                    newNode = SaveNodeCategory(_LatestCategoryList[i], NewsListView.Latest, xmlDoc);
                    commandsNode.AppendChild(newNode);
                }

                for (int i = 0; i < _LatestFeedList.Count; i++)
                {
                    newNode = SaveNodeFeed(_LatestFeedList[i], NewsListView.Latest, xmlDoc);
                    commandsNode.AppendChild(newNode);
                }

                for (int i = 0; i < _LatestNewsList.Count; i++)
                {
                    newNode = SaveNodeNews(_LatestNewsList[i], NewsListView.Latest, xmlDoc);
                    commandsNode.AppendChild(newNode);
                }

                // Favorite items get the Favorite value in their tab attribute, so they load back
                // into the Favorite collections.
                for (int i = 0; i < _FavoriteCategoryList.Count; i++)
                {
                    newNode = SaveNodeCategory(_FavoriteCategoryList[i], NewsListView.Favorite, xmlDoc);
                    commandsNode.AppendChild(newNode);
                }

                for (int i = 0; i < _FavoriteFeedList.Count; i++)
                {
                    newNode = SaveNodeFeed(_FavoriteFeedList[i], NewsListView.Favorite, xmlDoc);
                    commandsNode.AppendChild(newNode);
                }

                for (int i = 0; i < _FavoriteNewsList.Count; i++)
                {
                    newNode = SaveNodeNews(_FavoriteNewsList[i], NewsListView.Favorite, xmlDoc);
                    commandsNode.AppendChild(newNode);
                }

                // Save overwrites an existing file at this path.
                xmlDoc.Save(file);
            }
            catch (Exception ex)
            {
                AddDebugLog("Error while saving " + file + " to disk: " + ex.Message, "Logic", LogType.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the feed's category by name, not by ID, because IDs are handed out afresh on
        /// load; LoadNodeFeed turns the name back into an ID through AddCategory.
        /// </summary>
        private static XmlNode SaveNodeFeed(Feed feed, NewsListView view, XmlDocument xmlDocument)
        {
            XmlNode feedNode = xmlDocument.CreateNode(XmlNodeType.Element, "feed", "");
            XmlNode newNode;
            XmlAttribute attribute;

            attribute = xmlDocument.CreateAttribute("", "tab", null);
            attribute.Value = ((int)view).ToString();
            feedNode.Attributes.Append(attribute);

            newNode = xmlDocument.CreateNode(XmlNodeType.Element, "title", "");
            newNode.InnerText = feed.Title;
            feedNode.AppendChild(newNode);

            newNode = xmlDocument.CreateNode(XmlNodeType.Element, "url", "");
            newNode.InnerText = feed.Url;
            feedNode.AppendChild(newNode);

            newNode = xmlDocument.CreateNode(XmlNodeType.Element, "category", "");
            // The feed's category must exist in the same view, since Name is read from the lookup
            // result; if it does not, the exception ends the whole save and
            // SaveSettingObjectsToDisk returns false.
            newNode.InnerText = Logic.GetCategory(feed.IdCategory, view).Name;
            feedNode.AppendChild(newNode);

            newNode = xmlDocument.CreateNode(XmlNodeType.Element, "siteUrl", "");
            newNode.InnerText = feed.SiteUrl;
            feedNode.AppendChild(newNode);

            return feedNode;
        }

        /// <summary>
        /// A category entry holds only its name; its feeds are not nested under it in this format.
        /// </summary>
        private static XmlNode SaveNodeCategory(Category category, NewsListView view, XmlDocument xmlDocument)
        {
            XmlNode categoryNode = null;
            XmlNode newNode;
            XmlAttribute attribute;

            categoryNode = xmlDocument.CreateNode(XmlNodeType.Element, "category", "");

            attribute = xmlDocument.CreateAttribute("", "tab", null);
            attribute.Value = ((int)view).ToString();
            categoryNode.Attributes.Append(attribute);

            newNode = xmlDocument.CreateNode(XmlNodeType.Element, "name", "");
            newNode.InnerText = category.Name;
            categoryNode.AppendChild(newNode);

            return categoryNode;
        }

        /// <summary>
        /// Dates and the isnew flag are written with ToString in the current culture, and
        /// LoadNodeNews reads them with DateTime.Parse and bool.Parse, so reading a file assumes
        /// the culture it was written with.
        /// </summary>
        private static XmlNode SaveNodeNews(News news, NewsListView view, XmlDocument xmlDocument)
        {
            XmlNode newsNode = xmlDocument.CreateNode(XmlNodeType.Element, "news", "");
            XmlNode newNode;
            XmlAttribute attribute;

            attribute = xmlDocument.CreateAttribute("", "tab", null);
            attribute.Value = ((int)view).ToString();
            newsNode.Attributes.Append(attribute);

            newNode = xmlDocument.CreateNode(XmlNodeType.Element, "title", "");
            newNode.InnerText = news.Title;
            newsNode.AppendChild(newNode);

            newNode = xmlDocument.CreateNode(XmlNodeType.Element, "content", "");
            newNode.InnerText = news.Content;
            newsNode.AppendChild(newNode);

            newNode = xmlDocument.CreateNode(XmlNodeType.Element, "summary", "");
            newNode.InnerText = news.Summary;
            newsNode.AppendChild(newNode);

            newNode = xmlDocument.CreateNode(XmlNodeType.Element, "author", "");
            newNode.InnerText = news.Author;
            newsNode.AppendChild(newNode);

            newNode = xmlDocument.CreateNode(XmlNodeType.Element, "datepublished", "");
            newNode.InnerText = news.DatePublished.ToString();
            newsNode.AppendChild(newNode);

            newNode = xmlDocument.CreateNode(XmlNodeType.Element, "datereceived", "");
            newNode.InnerText = news.DateReceived.ToString();
            newsNode.AppendChild(newNode);

            newNode = xmlDocument.CreateNode(XmlNodeType.Element, "isnew", "");
            newNode.InnerText = news.IsNew.ToString();
            newsNode.AppendChild(newNode);

            newNode = xmlDocument.CreateNode(XmlNodeType.Element, "link", "");
            newNode.InnerText = news.Link;
            newsNode.AppendChild(newNode);

            newNode = xmlDocument.CreateNode(XmlNodeType.Element, "topic", "");
            newNode.InnerText = news.Topic;
            newsNode.AppendChild(newNode);

            newNode = xmlDocument.CreateNode(XmlNodeType.Element, "feed", "");
            // The item names its feed by URL, which identifies one feed per view because AddFeed
            // merges feeds with equal URLs ignoring case; if the feed is missing from this view,
            // GetFeed yields null, reading Url throws, and the whole save fails.
            newNode.InnerText = Logic.GetFeed(news.IdFeed, view).Url;
            newsNode.AppendChild(newNode);

            return newsNode;
        }

        /// <summary>
        /// Loads a NIX file into local objects.
        /// </summary>
        /// <param name="file"></param>
        private static bool LoadSettingObjectsFromDisk(string file)
        {
            // Checks the root element and its version, then walks the children of the commands
            // element and adds each item through AddCategory, AddFeed or AddNews, so merging
            // follows those methods: categories by name, feeds by URL, news not at all. An
            // exception part way, e.g. an unparsable date, stops the loop; items added before it
            // stay in the lists and false is returned.
            NewsListView view;
            XmlDocument xmlDoc = null;
            XmlNode root = null, commandsNode = null, newNode = null;
            XmlNodeList ChildNodes;
            XmlNode childAttribute;
            Category tempCategory = null;
            Feed tempFeed = null;
            News tempNews = null;

            try
            {
                xmlDoc = new XmlDocument();
                // With no resolver set, external DTDs and entities referenced by the file are not
                // fetched while loading.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(file);

                // GetElementsByTagName searches the whole document, so this check accepts the
                // element at any depth, not only as the document element.
                root = xmlDoc.GetElementsByTagName("NewsInterceptorXML").Item(0);

                if (root == null)
                {
                    throw new Exception("No root element NewsInterceptorXML found.");
                }

                // The version must be exactly the string 3.0; a missing attribute fails the same
                // way as a different value.
                childAttribute = root.Attributes.GetNamedItem("version");

                if (childAttribute == null || childAttribute.Value != "3.0")
                {
                    throw new Exception("NIX file version unknown or unsupported.");
                }

                // Only the first commands element in document order is read; any later one is
                // ignored.
                commandsNode = xmlDoc.GetElementsByTagName("commands").Item(0);

                if (commandsNode == null)
                {
                    throw new Exception("No 'commands' node found.");
                }

                ChildNodes = commandsNode.ChildNodes;

                // Items are processed in file order, which matters because feeds and news resolve
                // references to items added before them.
                foreach (XmlNode node in ChildNodes)
                {
                    switch (node.Name)
                    {
                        case "category":
                            view = LoadNodeNewsListView(node);
                            tempCategory = LoadNodeCategory(node);
                            // A null result means the node lacked a usable name and is skipped
                            // without an error.
                            if (tempCategory != null)
                            {
                                AddCategory(tempCategory, view);
                            }
                            break;

                        case "feed":
                            view = LoadNodeNewsListView(node);
                            // LoadNodeFeed may already have added the feed's category as a side
                            // effect, even when the feed itself is then rejected and not added.
                            tempFeed = LoadNodeFeed(node, view);
                            if (tempFeed != null)
                            {
                                AddFeed(tempFeed, view);
                            }
                            break;

                        case "news":
                            view = LoadNodeNewsListView(node);
                            tempNews = LoadNodeNews(node, view);
                            if (tempNews != null)
                            {
                                AddNews(tempNews, view);
                            }
                            break;

                        // Other element names, and non-element nodes such as comments, which are
                        // named #comment, end up here and are ignored.
                        default:
                            continue;
                    }
                }
            }
            catch (Exception ex)
            {
                AddDebugLog("Error while loading " + file + " from disk: " + ex.Message, "Logic", LogType.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the name child; if several name elements appear, the last one wins. A category
        /// whose name is the empty string is rejected with null.
        /// </summary>
        private static Category LoadNodeCategory(XmlNode categoryNode)
        {
            Category tempCategory = new Category();

            foreach (XmlNode node in categoryNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case "name":
                        tempCategory.Name = node.InnerText;
                        break;
                }
            }

            if (tempCategory.Name == "")
            {
                tempCategory = null;
            }

            return tempCategory;
        }

        /// <summary>
        /// The category child is resolved at once through AddCategory, which returns the existing
        /// category of that name or adds a new one, so the feed gets a real ID in this view; e.g.
        /// two feeds naming Tech and tech end up sharing one category.
        /// </summary>
        private static Feed LoadNodeFeed(XmlNode feedNode, NewsListView view)
        {
            Feed tempFeed = new Feed();

            foreach (XmlNode node in feedNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case "title":
                        tempFeed.Title = node.InnerText;
                        break;

                    case "url":
                        tempFeed.Url = node.InnerText;
                        break;

                    case "category":
                        // The Category built here only carries the name: AddCategory either
                        // returns the stored match in its place or gives it the next category ID,
                        // and the feed takes the ID of whichever comes back.
                        tempFeed.IdCategory = AddCategory(new Category(0, node.InnerText), view).ID;
                        break;

                    case "siteUrl":
                        tempFeed.SiteUrl = node.InnerText;
                        break;
                }
            }

            // A feed without a title, a URL or a resolved category is dropped; IdCategory 0 means
            // no category was resolved, since AddCategory does not issue 0.
            if (tempFeed.Title == "" || tempFeed.Url == "" || tempFeed.IdCategory == 0)
            {
                tempFeed = null;
            }

            return tempFeed;
        }

        /// <summary>
        /// Fills the new item from each known child element; DateTime.Parse and bool.Parse throw on
        /// text they cannot read, and nothing here catches that, so it ends the whole file load in
        /// LoadSettingObjectsFromDisk.
        /// </summary>
        private static News LoadNodeNews(XmlNode newsNode, NewsListView view)
        {
            News tempNews = new News();
            Feed tempFeed = null;

            foreach (XmlNode node in newsNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case "title":
                        tempNews.Title = node.InnerText;
                        break;

                    case "content":
                        tempNews.Content = node.InnerText;
                        break;

                    case "summary":
                        tempNews.Summary = node.InnerText;
                        break;

                    case "author":
                        tempNews.Author = node.InnerText;
                        break;

                    case "datepublished":
                        tempNews.DatePublished = DateTime.Parse(node.InnerText);
                        break;

                    case "datereceived":
                        tempNews.DateReceived = DateTime.Parse(node.InnerText);
                        break;

                    case "isnew":
                        tempNews.IsNew = bool.Parse(node.InnerText);
                        break;

                    case "link":
                        tempNews.Link = node.InnerText;
                        break;

                    case "topic":
                        tempNews.Topic = node.InnerText;
                        break;

                    case "feed":
                        // news of a feed that was not loaded keeps IdFeed 0 and is left out below
                        tempFeed = GetFeed(node.InnerText, view);
                        if (tempFeed != null)
                        {
                            tempNews.IdFeed = tempFeed.ID;
                        }
                        break;
                }
            }

            // Title, link and a resolved feed are required; content, summary, author, dates and
            // the isnew flag are optional.
            if (tempNews.Title == "" || tempNews.Link == "" || tempNews.IdFeed == 0)
            {
                tempNews = null;
            }

            return tempNews;
        }

        /// <summary>
        /// The tab attribute holds the integer value of NewsListView, and a missing attribute means
        /// Latest. int.Parse throws on non-numeric text and ends the load; the enum cast does not
        /// check range, so an unknown number yields a view that selects neither set, and the add
        /// methods then fail inside their own try blocks and only log.
        /// </summary>
        private static NewsListView LoadNodeNewsListView(XmlNode node)
        {
            NewsListView view = NewsListView.Latest;
            XmlNode childAttribute;

            childAttribute = node.Attributes.GetNamedItem("tab");
            if (childAttribute != null)
            {
                view = (NewsListView)int.Parse(childAttribute.Value.ToString());
            }

            return view;
        }

        /// <summary>
        /// Returns the stored category: the argument itself when it is new, or the existing
        /// instance when the view already has a category of that name ignoring case, so callers
        /// must use the return value, as LoadNodeFeed and LoadOpmlFile do. On an exception, e.g.
        /// for an unknown view, the error is logged and the argument comes back unchanged.
        /// </summary>
        public static Category AddCategory(Category category, NewsListView view)
        {
            Category tempCategory = null;
            CategoryCollection categoryList = null;

            try
            {
                if (view == NewsListView.Latest)
                {
                    categoryList = _LatestCategoryList;
                }
                else if (view == NewsListView.Favorite)
                {
                    categoryList = _FavoriteCategoryList;
                }

                // The name check runs before an ID is assigned, so a merged category does not use
                // up a counter value.
                tempCategory = Logic.GetCategory(category.Name, view);
                if (tempCategory == null)
                {
                    // Post-increment: with the counter at 3, this category gets ID 3 and the next
                    // new one gets 4.
                    category.ID = _CurrentIdCategory++;
                    categoryList.Add(category);

                    AddDebugLog("Added category '" + category.Name + "' to list " + view.ToString(), "Logic", LogType.Debug);
                }
                else
                {
                    category = tempCategory;
                }
            }
            catch (Exception ex)
            {
                AddDebugLog("Error while adding category '" + category.Name + "' to list " + view.ToString() + ": " + ex.Message, "Logic", LogType.Error);
            }

            return category;
        }

        /// <summary>
        /// Linear, case-insensitive match using ToLower in the current culture; returns the first
        /// hit or null. A null name or an unknown view throws inside the try and also yields null
        /// after an error log.
        /// </summary>
        public static Category GetCategory(string name, NewsListView view)
        {
            Category tempCategory = null;
            CategoryCollection categoryList = null;

            try
            {
                if (view == NewsListView.Latest)
                {
                    categoryList = _LatestCategoryList;
                }
                else if (view == NewsListView.Favorite)
                {
                    categoryList = _FavoriteCategoryList;
                }

                for (int i = 0; i < categoryList.Count; i++)
                {
                    if (name.ToLower() == categoryList[i].Name.ToLower())
                    {
                        tempCategory = categoryList[i];
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AddDebugLog("Error while getting category '" + name + "' to list " + view.ToString() + ": " + ex.Message, "Logic", LogType.Error);
            }

            return tempCategory;
        }

        /// <summary>
        /// Looks the category up through the collection's string-keyed indexer using the ID's
        /// decimal text, e.g. ID 12 uses the key "12"; any exception from the lookup is logged and
        /// gives null.
        /// </summary>
        public static Category GetCategory(int ID, NewsListView view)
        {
            Category tempCategory = null;
            CategoryCollection categoryList = null;

            try
            {
                if (view == NewsListView.Latest)
                {
                    categoryList = _LatestCategoryList;
                }
                else if (view == NewsListView.Favorite)
                {
                    categoryList = _FavoriteCategoryList;
                }

                tempCategory = categoryList[ID.ToString()];
            }
            catch (Exception ex)
            {
                AddDebugLog("Error while getting category '" + ID.ToString() + "' to list " + view.ToString() + ": " + ex.Message, "Logic", LogType.Error);
            }

            return tempCategory;
        }

        /// <summary>
        /// Feeds are unique per view by URL, ignoring case: when a feed with that URL exists it is
        /// returned and the argument is discarded without comparing title or category. A new feed
        /// gets the next feed ID, joins the view's feed list and, when its IdCategory names a
        /// category of the same view, that category's FeedList.
        /// </summary>
        public static Feed AddFeed(Feed feed, NewsListView view)
        {
            Category tempCategory = null;
            FeedCollection feedList = null;
            CategoryCollection categoryList = null;
            Feed tempFeed = null;

            try
            {
                if (view == NewsListView.Latest)
                {
                    feedList = _LatestFeedList;
                    categoryList = _LatestCategoryList;
                }
                else if (view == NewsListView.Favorite)
                {
                    feedList = _FavoriteFeedList;
                    categoryList = _FavoriteCategoryList;
                }

                tempFeed = GetFeed(feed.Url, view);
                if (tempFeed == null)
                {
                    feed.ID = _CurrentIdFeed++;
                    feedList.Add(feed);

                    // AddFeed does not create the category, so callers resolve IdCategory first,
                    // as LoadNodeFeed and LoadOpmlFile do; a feed whose category is not found is
                    // still added, only without the link.
                    tempCategory = categoryList[feed.IdCategory.ToString()];
                    if (tempCategory != null)
                    {
                        tempCategory.FeedList.Add(feed);
                    }

                    AddDebugLog("Added feed '" + feed.Title + "' to list", "Logic", LogType.Debug);
                }
                else
                {
                    feed = tempFeed;
                }
            }
            catch (Exception ex)
            {
                AddDebugLog("Error while adding feed '" + feed.Title + "' to list " + view.ToString() + ": " + ex.Message, "Logic", LogType.Error);
            }

            return feed;
        }

        /// <summary>
        /// Finds the stored feed by the argument's ID and copies Url, Title and IdCategory onto it;
        /// SiteUrl and the news list stay as they were. Returns the stored instance, or null when
        /// the ID is not in the view, because any failed lookup ends in the catch before a value is
        /// assigned.
        /// </summary>
        public static Feed UpdateFeed(Feed updatedFeed, NewsListView view)
        {
            Feed updateFeed = null;
            Category tempCategory = null;
            FeedCollection feedList = null;
            CategoryCollection categoryList = null;

            try
            {
                if (view == NewsListView.Latest)
                {
                    feedList = _LatestFeedList;
                    categoryList = _LatestCategoryList;
                }
                else if (view == NewsListView.Favorite)
                {
                    feedList = _FavoriteFeedList;
                    categoryList = _FavoriteCategoryList;
                }

                updateFeed = feedList[updatedFeed.ID.ToString()];

                // The feed leaves its old category's FeedList before IdCategory is overwritten,
                // because after the copy the old category could no longer be found; it then joins
                // the new one, so moving a feed from category 2 to category 5 takes it out of the
                // list of 2 and into the list of 5.
                tempCategory = categoryList[updateFeed.IdCategory.ToString()];
                if (tempCategory != null)
                {
                    tempCategory.FeedList.Remove(updateFeed.ID.ToString());
                }

                updateFeed.Url = updatedFeed.Url;
                updateFeed.Title = updatedFeed.Title;
                updateFeed.IdCategory = updatedFeed.IdCategory;

                tempCategory = categoryList[updateFeed.IdCategory.ToString()];
                if (tempCategory != null)
                {
                    tempCategory.FeedList.Add(updateFeed);
                }

                AddDebugLog("Updated feed '" + updateFeed.Title + "' to list", "Logic", LogType.Debug);
            }
            catch (Exception ex)
            {
                AddDebugLog("Error while updating feed '" + updatedFeed.Title + "' to list " + view.ToString() + ": " + ex.Message, "Logic", LogType.Error);
            }

            return updateFeed;
        }

        /// <summary>
        /// Linear, case-insensitive URL match, the same rule AddFeed uses to merge feeds; returns
        /// null when nothing matches, the URL is null or the view selects no set.
        /// </summary>
        public static Feed GetFeed(string url, NewsListView view)
        {
            Feed tempFeed = null;
            FeedCollection feedList = null;

            try
            {
                if (view == NewsListView.Latest)
                {
                    feedList = _LatestFeedList;
                }
                else if (view == NewsListView.Favorite)
                {
                    feedList = _FavoriteFeedList;
                }

                for (int i = 0; i < feedList.Count; i++)
                {
                    if (url.ToLower() == feedList[i].Url.ToLower())
                    {
                        tempFeed = feedList[i];
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AddDebugLog("Error while getting feed from URL '" + url + "' to list " + view.ToString() + ": " + ex.Message, "Logic", LogType.Error);
            }

            return tempFeed;
        }

        /// <summary>
        /// Keyed lookup by the ID's text, as in GetCategory(int); SaveNodeNews reads Url straight
        /// from the result.
        /// </summary>
        public static Feed GetFeed(int ID, NewsListView view)
        {
            Feed tempFeed = null;
            FeedCollection feedList = null;

            try
            {
                if (view == NewsListView.Latest)
                {
                    feedList = _LatestFeedList;
                }
                else if (view == NewsListView.Favorite)
                {
                    feedList = _FavoriteFeedList;
                }

                tempFeed = feedList[ID.ToString()];
            }
            catch (Exception ex)
            {
                AddDebugLog("Error while getting feed ID '" + ID.ToString() + "' to list " + view.ToString() + ": " + ex.Message, "Logic", LogType.Error);
            }

            return tempFeed;
        }

        /// <summary>
        /// News items are not checked for duplicates: each call gets a new ID and is appended, so
        /// loading the same file twice doubles its news. The item also joins its feed's NewsList
        /// when IdFeed names a feed of the same view, which is the list DeleteFeed walks to remove
        /// a feed's news.
        /// </summary>
        public static News AddNews(News news, NewsListView view)
        {
            NewsCollection newsList = null;
            FeedCollection feedList = null;
            Feed tempFeed = null;

            try
            {
                if (view == NewsListView.Latest)
                {
                    newsList = _LatestNewsList;
                    feedList = _LatestFeedList;
                }
                else if (view == NewsListView.Favorite)
                {
                    newsList = _FavoriteNewsList;
                    feedList = _FavoriteFeedList;
                }

                // Whatever ID the argument carried is overwritten here.
                news.ID = _CurrentIdNews++;
                newsList.Add(news);

                tempFeed = feedList[news.IdFeed.ToString()];
                if (tempFeed != null)
                {
                    tempFeed.NewsList.Add(news);
                }

                AddDebugLog("Added news '" + news.Title + "' to list", "Logic", LogType.Debug);
            }
            catch (Exception ex)
            {
                AddDebugLog("Error while adding news '" + news.Title + "' to list " + view.ToString() + ": " + ex.Message, "Logic", LogType.Error);
            }

            return news;
        }

        /// <summary>
        /// Renames the stored category with the given ID and returns it, or null when the ID is not
        /// found; only Name is copied. Feeds point at the category by ID, so they follow the rename
        /// without change.
        /// </summary>
        public static Category UpdateCategory(Category updatedCategory, NewsListView view)
        {
            Category updateCategory = null;
            CategoryCollection categoryList = null;

            try
            {
                if (view == NewsListView.Latest)
                {
                    categoryList = _LatestCategoryList;
                }
                else if (view == NewsListView.Favorite)
                {
                    categoryList = _FavoriteCategoryList;
                }

                updateCategory = categoryList[updatedCategory.ID.ToString()];
                updateCategory.Name = updatedCategory.Name;

                Logic.AddDebugLog("Updated category '" + updateCategory.Name + "' to list", "Logic", LogType.Debug);
            }
            catch (Exception ex)
            {
                Logic.AddDebugLog("Error while updating category '" + updatedCategory.Name + "' to list " + view.ToString() + ": " + ex.Message, "Logic", LogType.Error);
            }

            return updateCategory;
        }

        /// <summary>
        /// Returns the live collection, not a copy, so changes made by the caller go straight into
        /// the model; a view that selects neither set gives null.
        /// </summary>
        public static NewsCollection GetNewsList(NewsListView view)
        {
            NewsCollection newsList = null;

            if (view == NewsListView.Latest)
            {
                newsList = _LatestNewsList;
            }
            else if (view == NewsListView.Favorite)
            {
                newsList = _FavoriteNewsList;
            }

            return newsList;
        }

        /// <summary>
        /// Same as GetNewsList, for the view's categories.
        /// </summary>
        public static CategoryCollection GetCategoryList(NewsListView view)
        {
            CategoryCollection categoryList = null;

            if (view == NewsListView.Latest)
            {
                categoryList = _LatestCategoryList;
            }
            else if (view == NewsListView.Favorite)
            {
                categoryList = _FavoriteCategoryList;
            }

            return categoryList;
        }

        /// <summary>
        /// Same as GetNewsList, for the view's feeds.
        /// </summary>
        public static FeedCollection GetFeedList(NewsListView view)
        {
            FeedCollection feedList = null;

            if (view == NewsListView.Latest)
            {
                feedList = _LatestFeedList;
            }
            else if (view == NewsListView.Favorite)
            {
                feedList = _FavoriteFeedList;
            }

            return feedList;
        }

        /// <summary>
        /// Unlinks the item from its feed's NewsList first, then removes it from the view's list,
        /// both by the ID's text as key. Returns true only when the whole sequence ran without an
        /// exception; an ID that is not in the view fails when IdFeed is read and returns false
        /// after a log entry.
        /// </summary>
        public static bool DeleteNews(int idNews, NewsListView view)
        {
            NewsCollection newsList = null;
            FeedCollection feedList = null;
            Feed tempFeed = null;
            News tempNews = null;
            bool resultBool = false;

            try
            {
                if (view == NewsListView.Latest)
                {
                    newsList = _LatestNewsList;
                    feedList = _LatestFeedList;
                }
                else if (view == NewsListView.Favorite)
                {
                    newsList = _FavoriteNewsList;
                    feedList = _FavoriteFeedList;
                }

                tempNews = newsList[idNews.ToString()];

                tempFeed = feedList[tempNews.IdFeed.ToString()];
                if (tempFeed != null)
                {
                    tempFeed.NewsList.Remove(idNews.ToString());
                }
                newsList.Remove(idNews.ToString());

                resultBool = true;

                AddDebugLog("Removed news ID '" + idNews.ToString() + "' from list", "Logic", LogType.Debug);
            }
            catch (Exception ex)
            {
                AddDebugLog("Error while removing news ID '" + idNews.ToString() + "' from list " + view.ToString() + ": " + ex.Message, "Logic", LogType.Error);
            }

            return resultBool;
        }

        /// <summary>
        /// Cascades: deletes the feed's news one at a time through DeleteNews, then unlinks the
        /// feed from its category and removes it from the view's feed list.
        /// </summary>
        public static bool DeleteFeed(int idFeed, NewsListView view)
        {
            Feed tempFeed = null;
            Category tempCategory = null;
            FeedCollection feedList = null;
            CategoryCollection categoryList = null;
            bool resultBool = false;

            try
            {
                if (view == NewsListView.Latest)
                {
                    feedList = _LatestFeedList;
                    categoryList = _LatestCategoryList;
                }
                else if (view == NewsListView.Favorite)
                {
                    feedList = _FavoriteFeedList;
                    categoryList = _FavoriteCategoryList;
                }

                tempFeed = feedList[idFeed.ToString()];

                // Each successful DeleteNews removes NewsList[0], so the count drops by one per
                // pass; a failed deletion breaks out, because the count would not drop and the
                // loop could not end. The feed itself is still removed after such a break.
                while (tempFeed.NewsList.Count > 0)
                {
                    if (Logic.DeleteNews(tempFeed.NewsList[0].ID, view) == false)
                    {
                        break;
                    }
                }

                tempCategory = categoryList[tempFeed.IdCategory.ToString()];
                if (tempCategory != null)
                {
                    tempCategory.FeedList.Remove(tempFeed.ID.ToString());
                }
                feedList.Remove(idFeed.ToString());

                resultBool = true;

                AddDebugLog("Removed feed ID '" + idFeed.ToString() + "' from list", "Logic", LogType.Debug);
            }
            catch (Exception ex)
            {
                AddDebugLog("Error while removing feed ID '" + idFeed.ToString() + "' from list " + view.ToString() + ": " + ex.Message, "Logic", LogType.Error);
            }

            return resultBool;
        }

        /// <summary>
        /// Cascades through DeleteFeed for the feeds in the category's FeedList, which in turn
        /// deletes their news, then removes the category from the view.
        /// </summary>
        public static bool DeleteCategory(int idCategory, NewsListView view)
        {
            Category tempCategory = null;
            CategoryCollection categoryList = null;
            bool resultBool = false;

            try
            {
                if (view == NewsListView.Latest)
                {
                    categoryList = _LatestCategoryList;
                }
                else if (view == NewsListView.Favorite)
                {
                    categoryList = _FavoriteCategoryList;
                }

                tempCategory = categoryList[idCategory.ToString()];

                // Same pattern as in DeleteFeed: the first entry goes each pass, and a failure
                // breaks out so the loop ends.
                while (tempCategory.FeedList.Count > 0)
                {
                    if (Logic.DeleteFeed(tempCategory.FeedList[0].ID, view) == false)
                    {
                        break;
                    }
                }

                categoryList.Remove(idCategory.ToString());

                resultBool = true;

                AddDebugLog("Removed category ID '" + idCategory.ToString() + "' from list", "Logic", LogType.Debug);
            }
            catch (Exception ex)
            {
                AddDebugLog("Error while removing category ID '" + idCategory.ToString() + "' from list " + view.ToString() + ": " + ex.Message, "Logic", LogType.Error);
            }

            return resultBool;
        }

        /// <summary>
        /// Keyed lookup by the ID's text in the chosen view; any exception is logged and gives
        /// null.
        /// </summary>
        public static News GetNews(int ID, NewsListView view)
        {
            News tempNews = null;
            NewsCollection newsList = null;

            try
            {
                if (view == NewsListView.Latest)
                {
                    newsList = _LatestNewsList;
                }
                else if (view == NewsListView.Favorite)
                {
                    newsList = _FavoriteNewsList;
                }

                tempNews = newsList[ID.ToString()];
            }
            catch (Exception ex)
            {
                AddDebugLog("Error while getting news ID '" + ID.ToString() + "' to list " + view.ToString() + ": " + ex.Message, "Logic", LogType.Error);
            }

            return tempNews;
        }

        /// <summary>
        /// Opens an input news URL in a web browser.
        /// </summary>
        public static void OpenNewsInBrowser(News news)
        {
            // Errors from launching the browser are logged rather than thrown, so the caller gets
            // no signal of failure.
            try
            {
                Helper.BrowserDefaultOpenUrl(news.Link);
            }
            catch (Exception ex)
            {
                AddDebugLog("Problem while trying to open news to link URL '" + news.Link + "' with this error: " + ex.Message, "Logic", LogType.Error);
            }
        }

        /// <summary>
        /// Same as OpenNewsInBrowser, for a bare URL.
        /// </summary>
        public static void OpenUrlInBrowser(string url)
        {
            try
            {
                Helper.BrowserDefaultOpenUrl(url);
            }
            catch (Exception ex)
            {
                AddDebugLog("Problem while trying to open URL '" + url + "' with this error: " + ex.Message, "Logic", LogType.Error);
            }
        }

        /// <summary>
        /// Does nothing when the feed has an empty site URL; a failure, including a null feed, is
        /// only logged.
        /// </summary>
        public static void OpenSiteInBrowser(Feed feed)
        {
            try
            {
                if (feed.SiteUrl != "")
                {
                    Helper.BrowserDefaultOpenUrl(feed.SiteUrl);
                }
            }
            catch (Exception ex)
            {
                AddDebugLog("Problem while trying to open feed's site to link URL '" + feed.SiteUrl + "' with this error: " + ex.Message, "Logic", LogType.Error);
            }
        }

        /// <summary>
        /// Chooses the reader by file extension: .nix files go through the same loader as
        /// config.nix and can fill both views, while .opml files add to the Latest view only; any
        /// other extension returns false without reading. Imported items are merged into the
        /// current lists.
        /// </summary>
        public static bool ImportFile(string file)
        {
            bool resultBool = false;

            if(Helper.CheckFileExtension(file, "nix"))
            {
                resultBool = LoadSettingObjectsFromDisk(file);
            }
            else if (Helper.CheckFileExtension(file, "opml"))
            {
                resultBool = LoadOpmlFile(file);
            }

            return resultBool;
        }

        /// <summary>
        /// Cuts the view's news list down to maxItems by deleting the entry at position 0 until the
        /// count fits, e.g. 1003 items with a maximum of 1000 removes the first three. Each removal
        /// goes through DeleteNews, so the items also leave their feeds' NewsList.
        /// </summary>
        public static void VerifyNewsListLength(NewsListView view, int maxItems)
        {
            while (Logic.GetNewsList(view).Count > maxItems)
            {
                Logic.DeleteNews(Logic.GetNewsList(view)[0].ID, view);
            }
        }

        #region OPML methods

        /// <summary>
        /// Reads only the direct outline children of the body element. A titled outline without
        /// xmlUrl becomes a category whose child outlines are read as its feeds; a titled outline
        /// with xmlUrl is a top-level feed filed under a category named _Import. Outlines without a
        /// title, and outlines nested more than one level below a category, are not read.
        /// </summary>
        private static bool LoadOpmlFile(string file)
        {
            XmlDocument xmlDoc = null;
            XmlNode root = null, commandsNode = null;
            XmlNodeList ChildNodes;

            XmlNode childAttribute;
            Category tempCategory = null;
            Feed tempFeed = null;
            string tempCategoryName = "";

            try
            {
                xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(file);

                root = xmlDoc.GetElementsByTagName("opml").Item(0);
                if (root == null)
                {
                    throw new Exception("No root element opml found.");
                }

                // body is searched anywhere in the document, and the first one found is used.
                commandsNode = xmlDoc.GetElementsByTagName("body").Item(0);
                if (commandsNode == null)
                {
                    throw new Exception("No 'body' node found.");
                }

                ChildNodes = commandsNode.ChildNodes;

                foreach (XmlNode node in ChildNodes)
                {
                    if (node.Name == "outline")
                    {
                        // Add all feeds to the "Latest" section
                        childAttribute = node.Attributes.GetNamedItem("title");
                        if (childAttribute != null)
                        {
                            tempCategoryName = childAttribute.Value.ToString();

                            childAttribute = node.Attributes.GetNamedItem("xmlUrl");
                            if (childAttribute == null) // Is an OPML CATEGORY node
                            {
                                tempCategory = new Category();
                                tempCategory.Name = tempCategoryName;
                                // AddCategory merges by name, so importing the same file again
                                // reuses the existing categories.
                                tempCategory = AddCategory(tempCategory, NewsListView.Latest);

                                if (tempCategory != null)
                                {
                                    // Nodes for category feeds
                                    foreach (XmlNode childNode in node.ChildNodes)
                                    {
                                        tempFeed = OpmlLoadNodeFeed(childNode, NewsListView.Latest);
                                        if (tempFeed != null)
                                        {
                                            // The category is resolved before AddFeed so a new
                                            // feed is linked into its FeedList; if a feed with
                                            // this URL already exists, AddFeed returns it
                                            // unchanged and it stays in its current category.
                                            tempFeed.IdCategory = tempCategory.ID;
                                            tempFeed = AddFeed(tempFeed, NewsListView.Latest);
                                        }
                                    }
                                }
                            }
                            else // Is an OPML FEED node
                            {
                                // Nodes for the category
                                tempCategory = new Category();
                                tempCategory.Name = "_Import"; // Opml on category level node
                                tempCategory = AddCategory(tempCategory, NewsListView.Latest);

                                if (tempCategory != null)
                                {
                                    tempFeed = OpmlLoadNodeFeed(node, NewsListView.Latest);
                                    if (tempFeed != null)
                                    {
                                        tempFeed.IdCategory = tempCategory.ID;
                                        tempFeed = AddFeed(tempFeed, NewsListView.Latest);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddDebugLog("Error while loading " + file + " from disk: " + ex.Message, "Logic", LogType.Error);
                return false;
            }

            return true;
        }

        private static void OpmlLoadNodes(XmlNode node, NewsListView view)
        {
        }

        /// <summary>
        /// Builds a category from an outline's title attribute; returns null for other element
        /// names or a missing or empty title.
        /// </summary>
        private static Category OpmlLoadNodeCategory(XmlNode node, NewsListView view)
        {
            Category category = new Category();
            XmlNode childAttribute = null;

            if (node.Name == "outline")
            {
                childAttribute = node.Attributes.GetNamedItem("title");
                if (childAttribute != null)
                {
                    category.Name = childAttribute.Value.ToString();
                }
            }

            if (category.Name == "")
            {
                category = null;
            }

            return category;
        }

        /// <summary>
        /// Builds a feed from an outline's title, xmlUrl and htmlUrl attributes and returns null
        /// unless it has both a title and a URL. The xmlUrl passes through
        /// Helper.UrlWithoutMyRssCache before it is stored, while SaveOpmlFile applies
        /// Helper.UrlWithMyRssCache on the way out. IdCategory is left for the caller to set.
        /// </summary>
        private static Feed OpmlLoadNodeFeed(XmlNode node, NewsListView view)
        {
            Feed feed = new Feed();
            XmlNode childAttribute = null;

            if (node.Name == "outline")
            {
                childAttribute = node.Attributes.GetNamedItem("title");
                if (childAttribute != null)
                {
                    feed.Title = childAttribute.Value.ToString();
                }

                childAttribute = node.Attributes.GetNamedItem("xmlUrl");
                if (childAttribute != null)
                {
                    feed.Url = Helper.UrlWithoutMyRssCache(childAttribute.Value.ToString());
                }

                childAttribute = node.Attributes.GetNamedItem("htmlUrl");
                if (childAttribute != null)
                {
                    feed.SiteUrl = childAttribute.Value.ToString();
                }
            }

            if (feed.Title == "" || feed.Url == "")
            {
                feed = null;
            }

            return feed;
        }

        /// <summary>
        /// Mirrors ImportFile: .nix writes both views in the model format, .opml writes only the
        /// Latest categories with their feeds; other extensions return false without writing
        /// anything.
        /// </summary>
        public static bool ExportFile(string file)
        {
            bool resultBool = false;

            if (Helper.CheckFileExtension(file, "nix"))
            {
                resultBool = SaveSettingObjectsToDisk(file);
            }
            else if (Helper.CheckFileExtension(file, "opml"))
            {
                resultBool = SaveOpmlFile(file);
            }

            return resultBool;
        }

        /// <summary>
        /// Save all feeds and categories to OPML file
        /// </summary>
        public static bool SaveOpmlFile(string file)
        {
            // Feeds are reached only through each Latest category's FeedList, so a feed not linked
            // into a category is not exported, and news and favorites are not part of the OPML
            // output. The head element is written empty.
            XmlDocument xmlDoc = null;
            XmlDeclaration xmlDeclaration = null;
            XmlNode root = null, newNode = null, bodyNode = null;

            try
            {
                xmlDoc = new XmlDocument();
                xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "iso-8859-1", "");
                xmlDoc.AppendChild(xmlDeclaration);
                root = xmlDoc.CreateNode(XmlNodeType.Element, "opml", "");
                xmlDoc.AppendChild(root);

                newNode = xmlDoc.CreateNode(XmlNodeType.Element, "head", "");
                root.AppendChild(newNode);

                bodyNode = xmlDoc.CreateNode(XmlNodeType.Element, "body", "");
                root.AppendChild(bodyNode);

                for (int i = 0; i < _LatestCategoryList.Count; i++)
                {
                    newNode = OpmlSaveNodeCategory(_LatestCategoryList[i], xmlDoc);
                    bodyNode.AppendChild(newNode);
                }

                xmlDoc.Save(file);
            }
            catch (Exception ex)
            {
                Logic.AddDebugLog("Error while saving " + file + " from disk: " + ex.Message, "Logic", LogType.Error);
                return false;
            }

            return true;
        }

        private static XmlNode OpmlSaveNodeCategory(Category category, XmlDocument xmlDocument)
        {
            XmlNode categoryNode = null;
            XmlNode newNode;
            XmlAttribute attribute;

            // Each category becomes an outline that holds its feeds as child outlines, the
            // two-level shape LoadOpmlFile reads back as a category with its feeds.
            categoryNode = xmlDocument.CreateNode(XmlNodeType.Element, "outline", "");

            attribute = xmlDocument.CreateAttribute("", "title", null);
            attribute.Value = category.Name.ToString();
            categoryNode.Attributes.Append(attribute);

            for (int i = 0; i < category.FeedList.Count; i++)
            {
                newNode = OpmlSaveNodeFeed(category.FeedList[i], xmlDocument);
                categoryNode.AppendChild(newNode);
            }

            return categoryNode;
        }

        /// <summary>
        /// All three attributes are written, including htmlUrl when SiteUrl is empty.
        /// </summary>
        private static XmlNode OpmlSaveNodeFeed(Feed feed, XmlDocument xmlDocument)
        {
            XmlNode feedNode = null;
            XmlAttribute attribute;

            feedNode = xmlDocument.CreateNode(XmlNodeType.Element, "outline", "");

            attribute = xmlDocument.CreateAttribute("", "title", null);
            attribute.Value = feed.Title.ToString();
            feedNode.Attributes.Append(attribute);

            attribute = xmlDocument.CreateAttribute("", "xmlUrl", null);
            attribute.Value = Helper.UrlWithMyRssCache(feed.Url);
            feedNode.Attributes.Append(attribute);

            attribute = xmlDocument.CreateAttribute("", "htmlUrl", null);
            attribute.Value = feed.SiteUrl.ToString();
            feedNode.Attributes.Append(attribute);

            return feedNode;
        }

        #endregion

        #region HTML and RSS methods

        /// <summary>
        /// A null document means generation already failed and was logged, so only false is
        /// returned here; exceptions from Save are logged as well.
        /// </summary>
        public static bool SaveAllNewsToRSS2(string xslFile, string outputFile)
        {
            XmlDocument rssXmlDocument = null;

            try
            {
                rssXmlDocument = Logic.GenerateAllNewsToRSS2(xslFile);

                if (rssXmlDocument != null)
                {
                    rssXmlDocument.Save(outputFile);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logic.AddDebugLog("Error while saving all news to RSS 2.0:" + ex.Message, "Logic", LogType.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Produces an RSS 2.0 document of the Latest news only, with an xml-stylesheet instruction
        /// pointing at the XSL file so a browser that opens the file can apply it. Returns null
        /// after logging on any failure.
        /// </summary>
        private static XmlDocument GenerateAllNewsToRSS2(string xslFilePath)
        {
            XmlDocument rssXmlDocument = null;
            XmlDeclaration xmlDeclaration = null;
            XmlNode root = null, newNode = null, channelNode = null;
            XmlAttribute newAttribute;

            try
            {
                rssXmlDocument = new XmlDocument();
                xmlDeclaration = rssXmlDocument.CreateXmlDeclaration("1.0", "iso-8859-1", "");
                rssXmlDocument.AppendChild(xmlDeclaration);
                root = rssXmlDocument.CreateNode(XmlNodeType.Element, "rss", "");
                rssXmlDocument.AppendChild(root);

                #region Stylesheet handling

                XmlProcessingInstruction xpi = rssXmlDocument.CreateProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"file:///" + xslFilePath + "\" media=\"screen\"");
                // Inserting before the document element puts the instruction after the declaration
                // and ahead of the rss element, where a stylesheet instruction has to be.
                rssXmlDocument.InsertBefore(xpi, rssXmlDocument.DocumentElement);

                #endregion

                newAttribute = rssXmlDocument.CreateAttribute("", "version", null);
                newAttribute.Value = "2.0";
                root.Attributes.Append(newAttribute);

                channelNode = rssXmlDocument.CreateNode(XmlNodeType.Element, "channel", "");
                root.AppendChild(channelNode);

                // Channel
                newNode = rssXmlDocument.CreateNode(XmlNodeType.Element, "title", "");
                // The channel's title element is appended with no text.
                channelNode.AppendChild(newNode);

                // Walks the list from the last index down to 0, so items appear in reverse list
                // order, e.g. a list of A, B, C is written as C, B, A.
                for (int i = _LatestNewsList.Count - 1; i > -1; i--)
                {
                    newNode = RSS2SaveNodeNews(_LatestNewsList[i], rssXmlDocument);
                    channelNode.AppendChild(newNode);
                }
            }
            catch (Exception ex)
            {
                AddDebugLog("Error while generating RSS 2.0 in XML object: " + ex.Message, "Logic", LogType.Error);
                rssXmlDocument = null;
            }

            return rssXmlDocument;
        }

        /// <summary>
        /// Maps one news item to an RSS item holding title, link, description and pubDate.
        /// </summary>
        private static XmlNode RSS2SaveNodeNews(News news, XmlDocument xmlDocument)
        {
            XmlNode newsNode = null;
            XmlNode newNode;

            newsNode = xmlDocument.CreateNode(XmlNodeType.Element, "item", "");

            newNode = xmlDocument.CreateNode(XmlNodeType.Element, "title", "");
            newNode.InnerText = news.Title;
            newsNode.AppendChild(newNode);

            newNode = xmlDocument.CreateNode(XmlNodeType.Element, "link", "");
            newNode.InnerText = news.Link;
            newsNode.AppendChild(newNode);

            newNode = xmlDocument.CreateNode(XmlNodeType.Element, "description", "");
            string description = news.Content;
            // Content is preferred; when it is empty or only whitespace, Summary is used instead.
            if (description.Trim() == "")
            {
                description = news.Summary;
            }
            newNode.InnerText = description;
            newsNode.AppendChild(newNode);

            newNode = xmlDocument.CreateNode(XmlNodeType.Element, "pubDate", "");
            // pubDate carries DateReceived, not DatePublished, in the current culture's ToString
            // format with five spaces in front.
            newNode.InnerText = "     " + news.DateReceived.ToString();
            newsNode.AppendChild(newNode);

            return newsNode;
        }

        #endregion

        /// <summary>
        /// Resets the whole model: the ID counters go back to 1 and all six collections are emptied
        /// in place, so references obtained from GetNewsList and the other list getters stay valid
        /// and see empty lists. Settings and LogList are replaced by new objects instead, so
        /// references to the old ones no longer follow Logic's state.
        /// </summary>
        public static void Clear()
        {
            _CurrentIdLog = 1;
            _CurrentIdCategory = 1;
            _CurrentIdFeed = 1;
            _CurrentIdNews = 1;

            _LatestCategoryList.Clear();
            _LatestFeedList.Clear();
            _LatestNewsList.Clear();

            _FavoriteCategoryList.Clear();
            _FavoriteFeedList.Clear();
            _FavoriteNewsList.Clear();

            Settings = new AppSettings();
            LogList = new LogCollection();
        }

        /// <summary>
        /// Takes the current all news list, makes a RSS2 copy of it, 
        /// process that and feeds it to the given XSL file and 
        /// save it in an HTML document.
        /// </summary>
        /// <param name="xslFile"></param>
        /// <param name="outputFile"></param>
        public static bool SaveAllNewsToHtml(string xslFile, string outputFile)
        {
            // Runs in three steps that must stay in this order: write the RSS file, render it with
            // the XSL into a string, then save that string. The RSS goes to a temporary file named
            // after the output plus .xml, e.g. news.html gives news.html.xml, and it is deleted
            // only after the HTML is saved, so it stays on disk if a later step throws.
            bool resultBool = false;
            string htmlContent = "";

            try
            {
                string tempFile = outputFile + ".xml";

                resultBool = Logic.SaveAllNewsToRSS2(xslFile, tempFile);

                if (resultBool == false)
                {
                    throw new Exception("Can't save all news to RSS 2.0");
                }

                // An empty string from the renderer is treated as a failure and ends the export.
                htmlContent = Helper.RenderXmlToHtml(tempFile, xslFile);

                if (htmlContent == "")
                {
                    throw new Exception("No HTML content returned by renderer.");
                }

                // Removes only this exact meta tag text from the rendered page; any other spelling
                // or attribute order of the tag is left in place.
                htmlContent = htmlContent.Replace("<META http-equiv=\"Content-Type\" content=\"text/html; charset=utf-16\">", "");
                // The page is saved as the XSL wrote it: decoding it again would turn the feeds'
                // escaped text into live markup. The XSL marks where a news text is markup.
                if (Helper.SaveTextFile(outputFile, htmlContent, false) == false)
                {
                    throw new Exception("Could not save HTML file to disk.");
                }

                // Reached only after a successful save, so resultBool is true when the method
                // returns.
                File.Delete(tempFile);
            }
            catch (Exception ex)
            {
                Logic.AddDebugLog("Error while saving all news to HTML:" + ex.Message, "Logic", LogType.Error);
                return false;
            }

            return resultBool;
        }
    }
}
