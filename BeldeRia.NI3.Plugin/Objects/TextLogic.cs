/*
 * Looks up translated strings from the plugin's Lang resources for one chosen culture. Setting
 * Culture builds the CultureInfo that every later Show call uses, and an unknown culture name
 * falls back to the invariant culture.
 */
using System;
using System.Resources;
using System.Reflection; //needed for assembly
using System.Globalization; //needed for define culture

namespace BeldeRia.NI3.Objects
{
    /// <summary>
    /// Object to handle text and translation
    /// </summary>
    [Serializable]
    public class TextLogic
    {
        #region Global Vars

        private ResourceManager _ResourceManager; //resource manager object
        private string _Culture; //culture to use (language)
        private CultureInfo _CultureInfo; //culture definition object

        #endregion

        public string Culture
        {
            get
            {
                return _Culture;
            }
            set
            {
                _Culture = value;
                try
                {
                    _CultureInfo = new CultureInfo(_Culture);
                }
                catch
                {
                    //backup if error
                    _Culture = "";
                    // The empty name is the invariant culture, so lookups then use the neutral
                    // resources, and the getter reports an empty string rather than the rejected
                    // name.
                    _CultureInfo = new CultureInfo(_Culture);
                }
            }
        }

        /// <summary>
        /// Return translated string
        /// </summary>
        public string Show(string ID)
        {
            string ret = string.Empty;
            try
            {
                // GetString returns null for a missing ID; only a thrown exception leaves the
                // empty default.
                ret = _ResourceManager.GetString(ID, _CultureInfo);
            }
            catch
            {
            }
            return ret;
        }

        public TextLogic() : this("")
        { }

        public TextLogic(string culture) 
        {
            _ResourceManager = new ResourceManager("BeldeRia.NI3.Plugin.Languages.Lang", Assembly.GetExecutingAssembly());
            this.Culture = culture;
        }
    }

}
