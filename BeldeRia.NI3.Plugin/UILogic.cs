/*
 * Keeps one shared instance of each of the three plugin windows in static fields, creating a
 * window only when none exists or the old one was disposed, then bringing it forward and showing
 * it. Interface settings live in one static UISettings object. LoadSettingsFromDisk fills it from
 * registry strings and SaveSettingsToDisk writes it back as strings. SetCurrentLanguage updates
 * both that object and the shared TextLogic culture, after which UpdateAllUIText pushes new text
 * into whichever windows are still open. Most window operations swallow exceptions and report
 * failure through a false return.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using BeldeRia.NI3.Objects;
using BeldeRia.NI3.Client;

namespace BeldeRia.NI3.Plugin
{
    /// <summary>
    /// Plain holder of interface settings; the constructor gives English, every flag off and an
    /// interval of zero, while the Point fields stay at the origin until loaded.
    /// </summary>
    [Serializable]
    public class UISettings
    {
        public AppLanguage Language;
        public bool AutoCheckUpdate;
        public bool ShowPopupWindow;
        public bool RefreshFeedsOnStartup;
        public int FeedRefreshTimeInterval;
        public Point PreferenceWindowLocation;
        public Point FindFeedsWindowLocation;
        public Point FeedWindowLocation;
        /// <summary>
        /// Neither the registry load nor the save below reads or writes this flag.
        /// </summary>
        public bool PreferencesHaveChanged;

        public UISettings()
        {
            Language = AppLanguage.English;

            AutoCheckUpdate = false;
            ShowPopupWindow = false;

            RefreshFeedsOnStartup = false;
            FeedRefreshTimeInterval = 0;

            PreferencesHaveChanged = false;
        }
    }

    public sealed class UILogic
    {
        #region Global Variables

        /// <summary>
        /// One instance per window kind; a disposed instance counts as absent and is replaced on
        /// the next open call.
        /// </summary>
        private static PreferencesForm _PreferencesWindow = null;
        private static FeedForm _FeedWindow = null;
        private static FindFeedsForm _FindFeedsWindow = null;

        /// <summary>
        /// Shared by every caller; loading and language changes change this instance in place
        /// rather than replacing it.
        /// </summary>
        public static UISettings Settings = new UISettings();
        /// <summary>
        /// Starts on the invariant culture until SetCurrentLanguage gives it a real one.
        /// </summary>
        public static TextLogic Text = new TextLogic();

        #endregion

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        public static bool OpenPreferencesWindow()
        {
            try
            {
                if (_PreferencesWindow == null || _PreferencesWindow.IsDisposed)
                {
                    _PreferencesWindow = new PreferencesForm();
                }

                // Reading Handle before Show makes the form create its native window if it has
                // none yet.
                SetWindowOnTop(_PreferencesWindow.Handle);
                _PreferencesWindow.Show();
            }
            catch
            {
                return false;
            }

            return true;
        }

        public static bool OpenFindFeedsWindow()
        {
            FeedCollection tempList = new FeedCollection();
            // Opens the search window with an empty feed list.
            return UILogic.OpenFindFeedsWindow(tempList);
        }

        public static bool OpenFindFeedsWindow(FeedCollection feedList)
        {
            try
            {
                if (_FindFeedsWindow == null || _FindFeedsWindow.IsDisposed)
                {
                    _FindFeedsWindow = new FindFeedsForm();
                    // The list only reaches a newly made window; if the window is already open,
                    // feedList is ignored and its current contents stay.
                    _FindFeedsWindow.AddFeedList(feedList);
                }

                SetWindowOnTop(_FindFeedsWindow.Handle);
                _FindFeedsWindow.Show();
            }
            catch
            {
                return false;
            }

            return true;
        }

        public static bool OpenFeedWindow()
        {
            // Passes zero as the feed id.
            return OpenFeedWindow(0);
        }

        public static bool OpenFeedWindow(int idFeed)
        {
            try
            {
                if (_FeedWindow == null || _FeedWindow.IsDisposed)
                {
                    // idFeed only reaches a newly made window; reopening an existing one keeps the
                    // feed it was created with.
                    _FeedWindow = new FeedForm(idFeed);
                }

                SetWindowOnTop(_FeedWindow.Handle);
                _FeedWindow.Show();
            }
            catch
            {
                return false;
            }

            return true;
        }
        
        public static void SetCurrentLanguage(AppLanguage language)
        {
            string cult;

            switch (language)
            {
                case AppLanguage.French:
                    cult = "fr";
                    Settings.Language = AppLanguage.French;
                    break;

                case AppLanguage.English:
                    cult = "en";
                    Settings.Language = AppLanguage.English;
                    break;

                // Any value outside the enum, such as a raw 0 or 3 cast to AppLanguage, falls back
                // to English.
                default:
                    Settings.Language = AppLanguage.English;
                    cult = "en";
                    break;
            }

            // Setting the culture string makes TextLogic build its CultureInfo; open windows keep
            // their old text until UpdateAllUIText runs.
            UILogic.Text.Culture = cult;
            // Logs the requested value, so an undefined value such as 3 is logged as "3" even
            // though English was stored.
            Logic.AddDebugLog("Language set to '" + language.ToString() + "'", "UILogic", BeldeRia.NI3.Objects.LogType.Debug);
        }
        
        public static bool UpdateAllUIText()
        {
            // Closed windows are skipped; an exception in one window stops the remaining updates
            // and returns false.
            try
            {
                if (_PreferencesWindow != null && !_PreferencesWindow.IsDisposed)
                {
                    _PreferencesWindow.UpdateUIText();
                }

                if (_FeedWindow != null && !_FeedWindow.IsDisposed)
                {
                    _FeedWindow.UpdateUIText();
                }

                if (_FindFeedsWindow != null && !_FindFeedsWindow.IsDisposed)
                {
                    _FindFeedsWindow.UpdateUIText();
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Update the settings shown in the preferences window
        /// </summary>
        public static bool UpdateAllDynamicUI()
        {
            try
            {
                if (_PreferencesWindow != null && !_PreferencesWindow.IsDisposed)
                {
                    _PreferencesWindow.UpdateUISettings();
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Bring a window to the front
        /// </summary>
        public static void SetWindowOnTop(IntPtr hWnd)
        {
            // Failures of the native call are ignored, and its boolean result is discarded.
            try
            {
                SetForegroundWindow(hWnd);
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Load UI settings from disk using the registery
        /// </summary>
        public static bool LoadSettingsFromDisk()
        {
            string tempValue;

            try
            {
                //Load Quick Settings First
                tempValue = Logic.LoadKeyFromRegistry("language", ((int)AppLanguage.English).ToString());
                // Registry values are strings, and the language is stored as its number, so "2"
                // parses to English; non-numeric text throws and lands in the catch.
                Settings.Language = (AppLanguage)(Int32.Parse(tempValue));

                tempValue = Logic.LoadKeyFromRegistry("autoCheckUpdate", (true).ToString());
                Settings.AutoCheckUpdate = Boolean.Parse(tempValue);

                tempValue = Logic.LoadKeyFromRegistry("refreshFeedsOnStartup", (true).ToString());
                Settings.RefreshFeedsOnStartup = Boolean.Parse(tempValue);

                tempValue = Logic.LoadKeyFromRegistry("feedRefreshTimeInterval", "30");
                Settings.FeedRefreshTimeInterval = Int32.Parse(tempValue);

                tempValue = Logic.LoadKeyFromRegistry("showPopupWindow", (true).ToString());
                Settings.ShowPopupWindow = Boolean.Parse(tempValue);

                //Load Windows Position
                tempValue = Logic.LoadKeyFromRegistry("preferenceWindowLocation", "");
                // An empty string means no saved position, leaving the previous Point, which is
                // the origin on first run.
                if (tempValue != "")
                    Settings.PreferenceWindowLocation = (Point)Helper.ObjectFromString(tempValue, typeof(Point));

                tempValue = Logic.LoadKeyFromRegistry("feedWindowLocation", "");
                if (tempValue != "")
                    Settings.FeedWindowLocation = (Point)Helper.ObjectFromString(tempValue, typeof(Point));

                tempValue = Logic.LoadKeyFromRegistry("findFeedsWindowLocation", "");
                if (tempValue != "")
                    Settings.FindFeedsWindowLocation = (Point)Helper.ObjectFromString(tempValue, typeof(Point));
            }
            catch(Exception ex)
            {
                // Fields parsed before the failing key keep their new values; the ones after it
                // keep their previous values.
                Logic.AddDebugLog("Error while loading UI settings from disk: " + ex.Message, "UILogic", BeldeRia.NI3.Objects.LogType.Error);
                return false;
            }

            Logic.AddDebugLog("Loaded UI settings from disk.", "UILogic", BeldeRia.NI3.Objects.LogType.Debug);

            return true;
        }
        
        /// <summary>
        /// Save UI settings to disk with the registry. ALSO SAVE CURRENT INTERNAL SETTINGS VALUE.
        /// </summary>
        public static void SaveSettingsToDisk()
        {
            // Language is written as its number to match the Int32.Parse on load.
            Logic.SaveKeyToRegistry("language", ((int)Settings.Language).ToString());
            Logic.SaveKeyToRegistry("autoCheckUpdate", Settings.AutoCheckUpdate.ToString());
            Logic.SaveKeyToRegistry("refreshFeedsOnStartup", Settings.RefreshFeedsOnStartup.ToString());
            Logic.SaveKeyToRegistry("feedRefreshTimeInterval", Settings.FeedRefreshTimeInterval.ToString());
            Logic.SaveKeyToRegistry("showPopupWindow", Settings.ShowPopupWindow.ToString());

            // Written with Helper.ObjectToString so that LoadSettingsFromDisk can rebuild them
            // with the matching ObjectFromString.
            Logic.SaveKeyToRegistry("preferenceWindowLocation", Helper.ObjectToString(Settings.PreferenceWindowLocation));
            Logic.SaveKeyToRegistry("feedWindowLocation", Helper.ObjectToString(Settings.FeedWindowLocation));
            Logic.SaveKeyToRegistry("findFeedsWindowLocation", Helper.ObjectToString(Settings.FindFeedsWindowLocation));

            Logic.AddDebugLog("Saved UI settings to disk.", "UILogic", BeldeRia.NI3.Objects.LogType.Debug);
        }

        /// <summary>
        /// Force all windows to close
        /// </summary>
        public static bool CloseAllChildWindows()
        {
            try
            {
                if (_PreferencesWindow != null && !_PreferencesWindow.IsDisposed)
                {
                    _PreferencesWindow.Close();
                }

                if (_FeedWindow != null && !_FeedWindow.IsDisposed)
                {
                    _FeedWindow.Close();
                }

                if (_FindFeedsWindow != null && !_FindFeedsWindow.IsDisposed)
                {
                    _FindFeedsWindow.Close();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
