using System;
using System.IO;
using System.Net;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Drawing;
using System.Text.RegularExpressions;
using System.ComponentModel;
using Microsoft.Win32;
using BeldeRia.NI3.Objects;
using IWshRuntimeLibrary;

namespace BeldeRia.NI3.Client
{
	/// <summary>
	/// Holds various helping methods.
	/// </summary>
	public sealed class Helper
	{
        /// <summary>
        /// Checks if a given string is a number.
        /// </summary>
        /// <param name="input">String to check.</param>
        public static bool IsNumber(string input)
        {
            // An empty input has no characters to reject, so it counts as a number. Char.IsNumber
            // also accepts non-ASCII digits and numeric symbols, so a true result does not
            // guarantee int.Parse will succeed.
            foreach (char c in input)
            {
                if (!Char.IsNumber(c))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the User Application Data Path (we need to cut the Application version).
        /// </summary>
        /// <returns></returns>
        public static string GetUserApplicationDataPath()
        {
            string path;
            // The path is cut just after this folder name, so everything past it (company, product
            // and version folders) is dropped. Where the name is absent, the roaming application
            // data folder itself is taken.
            string subKey = @"Application Data\";

            //get user application data path
            path = System.Windows.Forms.Application.UserAppDataPath;

            //cut version
            if (path.IndexOf(subKey) < 0)
                path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\";
            else
                path = path.Substring(0, path.IndexOf(subKey) + subKey.Length);

            return path;
        }

        /// <summary>
        /// Converts an object to an object of a given type (like string to an Image).
        /// </summary>
        /// <param name="obj">The object to convert.</param>
        /// <param name="type">The type to convert to.</param>
        public static object ObjectFromString(object obj, Type type)
        {
            // The converter is chosen by the target type, and the input is always passed through
            // ToString first, so obj must not be null.
            TypeConverter converter = TypeDescriptor.GetConverter(type);

            return converter.ConvertFromString(obj.ToString());
        }

        /// <summary>
        /// Converts any object to a string.
        /// </summary>
        /// <param name="obj">The object to convert.</param>
        public static string ObjectToString(object obj)
        {
            // The converter comes from the runtime type of obj, so a null obj throws before any
            // conversion.
            TypeConverter converter = TypeDescriptor.GetConverter(obj.GetType());

            return converter.ConvertToString(obj);
        }

        # region Security Related Methods //

        /// <summary>
        /// Encrypts a string using a simple algorithm.
        /// </summary>
        /// <param name="toEncrypt">String to encrypt.</param>
        public static string EncryptString(string toEncrypt)
        {
            bool before = true;
            string encrypt = "";
            
            for (int x = 0; x < toEncrypt.Length; x++)
            {
                char[] charArr = toEncrypt.Substring(x, 1).ToCharArray();
                int charToInt = charArr[0];
                // Even positions are shifted by 21 and odd positions by 75. DecryptString
                // subtracts the same amounts in the same order, so both constants must change
                // together.
                if (x % 2 == 1) charToInt += 75; else charToInt += 21;
                if (before)
                {
                    encrypt = (char)charToInt + encrypt;
                    before = false;
                }
                else
                {
                    encrypt = encrypt + (char)charToInt;
                    before = true;
                }
            }

            return encrypt;
        }

        /// <summary>
        /// Decrypts a string using the same simple algorithm.
        /// </summary>
        /// <param name="toDecrypt">String to decrypt.</param>
        public static string DecryptString(string toDecrypt)
        {
            // The reading order mirrors EncryptString: start at the middle, then step right and
            // left alternately. The first character read undoes the first character written.
            bool before = false;
            string decrypt = "";
            char[] charArr;
            int charToInt, index;

            int length = toDecrypt.Length;

            // Index of the first encrypted character, the middle. Example: length 3 gives 3/2 + 1
            // - 1 = 1, length 4 gives 2 + 0 - 1 = 1. An empty input gives -1, but the loop never
            // runs.
            index = length / 2 + length % 2 - 1;

            int temp = index;
            int increment = 0;

            for (int x = 0; x < length; x++)
            {
                charArr = toDecrypt.Substring(index, 1).ToCharArray();
                charToInt = charArr[0];
                // The shift to undo depends on x, the position in the original string, not on
                // where the character sits in the encrypted text.
                if (x % 2 == 1) charToInt -= 75; else charToInt -= 21;

                if (before)
                {
                    index = temp - increment;
                    before = false;
                }
                else
                {
                    increment++;
                    index = temp + increment;
                    before = true;
                }

                decrypt = decrypt + (char)charToInt;
            }
            
            return decrypt;
        }

        # endregion

        /// <summary>
        /// Checks if an URL has the http:// prefix, and adds it if not.
        /// </summary>
        /// <param name="url">The url to verify.</param>
        public static string VerifyHttpUrl(string url)
        {
            string checker = "";

            //verify protocol (a secure https:// address keeps its own)
            if (url.Length > 7)
            {
                checker = url.Substring(0, 7);
                if (checker.ToLower() != "http://" && !url.ToLower().StartsWith("https://"))
                {
                    url = "http://" + url;
                }
            }

            return url;
        }

        /// <summary>
        /// Adds the RSScache url to an url.
        /// </summary>
        /// <param name="url">The url to change.</param>
        public static string UrlWithMyRssCache(string url)
        {
            string rssCacheUrl = "http://" + Logic.Settings.MY_RSSCACHE_URL + "/id" + Logic.Settings.Guid + "/";
            url = url.Replace("http://", rssCacheUrl);

            return url;
        }

        /// <summary>
        /// Removes the RSScache url from an url (it accounts for GUID presence, too).
        /// </summary>
        /// <param name="url">The url to change.</param>
        public static string UrlWithoutMyRssCache(string url)
        {
            url = VerifyHttpUrl(url);
            string checker = url.ToLower();
            // This is the form built by UrlWithMyRssCache. The Guid is expected right after "/id".
            string rssCacheNormal = "http://" + Logic.Settings.MY_RSSCACHE_URL + "/id";
            string rssCacheAlt = "http://" + Logic.Settings.MY_RSSCACHE_URL + "/";

            if (checker.IndexOf(rssCacheNormal) == 0)
            {
                // 33 skips the 32 hex characters of a Guid without dashes (see GenerateUniqueGuid)
                // plus the following "/". Any other Guid length would cut the feed url in the
                // wrong place.
                url = "http://" + url.Substring(rssCacheNormal.Length + 33);
            }
            else if (checker.IndexOf(rssCacheAlt) == 0)
            {
                // This is the cache form with no "/id" segment. It is tested after the "/id" form
                // because this prefix would also match that one.
                url = "http://" + url.Substring(rssCacheAlt.Length);
            }

            return url;
        }

        /// <summary>
        /// Generate a unique Guid string and removes its "-" separators.
        /// </summary>
        public static string GenerateUniqueGuid()
        {
            return System.Guid.NewGuid().ToString().Replace("-", "");
        }

        /// <summary>
        /// Opens the Computer default browser and navigates to a specific URL.
        /// </summary>
        /// <param name="url">The url to navigate to.</param>
        public static void BrowserDefaultOpenUrl(string url)
        {
            System.Diagnostics.Process.Start(url);
        }

        /// <summary>
        /// Replaces a string in a case insensitive way.
        /// </summary>
        /// <param name="expression">String to be changed.</param>
        /// <param name="oldValue">Value to be changed.</param>
        /// <param name="newValue">The new value.</param>
        public static string InsensitiveCaseReplace(string expression, string oldValue, string newValue)
        {
            string result = "";

            oldValue = GetCaseInsensitiveSearch(oldValue);
            // newValue is still a Regex replacement pattern, so '$' in it is interpreted. oldValue
            // is matched as plain text.
            result = Regex.Replace(expression, oldValue, newValue);

            return result;
        }

        /// <summary>
        /// Gets a case insensitive string for using with Regex.
        /// </summary>
        /// <param name="search">String to be searched.</param>
        private static string GetCaseInsensitiveSearch(string search)
        {
            string result = "";
            char charOriginal;
            char charLower;
            char charUpper;
                        
            for (int i = 0; i < search.Length; i++)
            {
                charOriginal = search[i];
                charLower = Char.ToLower(charOriginal);
                charUpper = Char.ToUpper(charOriginal);

                // Characters without case, such as digits, are copied escaped. Others become a
                // two-letter class. Example: "Ab1." becomes "[aA][bB]1\.".
                if (charUpper == charLower)
                {
                    result = result + Regex.Escape(charOriginal.ToString());
                }
                else
                {
                    result = result + "[" + charLower + charUpper + "]";
                }
            }

            return result;
        }

        /// <summary>
        /// Checks if a file has a specific extension.
        /// </summary>
        /// <param name="file">File name.</param>
        /// <param name="extension">File extension. Must not include the dot. Eg: xml</param>
        public static bool CheckFileExtension(string file, string extension)
        {
            bool result = false;

            //add dot
            extension = "." + extension;

            //check only if file name is longer than extension
            if (file.Length > extension.Length && file.ToLower().Substring(file.Length - extension.Length) == extension.ToLower())
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Gets a proxy object for using with Web Requests.
        /// </summary>
        public static WebProxy GetProxyObject()
        {
            WebProxy proxy = null;
            
            proxy = new WebProxy();
            // A new proxy is built on each call from the current settings, so changed settings
            // apply to the next request.
            proxy.Address = new Uri("http://" + Logic.Settings.ProxyAddress + ":" + Logic.Settings.ProxyPort);
            proxy.Credentials = new NetworkCredential(Logic.Settings.ProxyUser, Logic.Settings.ProxyPassword);

            return proxy;
        }

        /// <summary>
        /// Creates a shortcut with given paramters.
        /// </summary>
        /// <param name="linkName">The shortcut name.</param>
        /// <param name="linkDescription">The shortcut description.</param>
        /// <param name="applicationPath">Application file path.</param>
        /// <param name="workingPath">Application working path.</param>
        /// <param name="applicationArguments">Application arguments.</param>
        public static bool CreateShortcut(string linkName, string linkDescription, string applicationPath, string workingPath, string applicationArguments)
        {
            bool result = false;

            try
            {
                IWshRuntimeLibrary.IWshShell_Class shell = new IWshRuntimeLibrary.IWshShell_ClassClass();
                // The ".lnk" suffix is added here, so callers pass linkName without it.
                IWshShortcut_Class shortcut = shell.CreateShortcut(linkName + ".lnk") as IWshShortcut_Class;
                
                shortcut.Description = linkDescription;
                shortcut.TargetPath = applicationPath;
                shortcut.WorkingDirectory = workingPath;
                // ",0" selects the first icon resource inside the target executable.
                shortcut.IconLocation = applicationPath + ",0";
                shortcut.Arguments = applicationArguments;
                shortcut.Save();

                result = true;
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Reads a Text file.
        /// </summary>
        /// <param name="fileName">The file name (must include the path).</param>
        /// <param name="content">Variable where the content will be read to. Return value of the function.</param>
        public static bool ReadTextFile(string fileName, out string content)
        {
            content = "";

            StreamReader reader = null;
            
            try
            {
                reader = new StreamReader(fileName, System.Text.Encoding.Default);

                // Each line gets '\n' appended, so original "\r\n" endings become "\n" and a
                // trailing newline is always added. An empty file still yields "\n" because the
                // loop body runs once before Peek is checked.
                do
                {
                    content = content + reader.ReadLine() + '\n';
                }
                while (reader.Peek() != -1);

                reader.Close();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets an icon from an Image List.
        /// </summary>
        /// <param name="imgList">Image List from which to retrieve icon.</param>
        /// <param name="position">Position of the icon inside the Image List.</param>
        public static Icon GetIconFromImageList(ImageList imgList, int position)
        {
            Icon icon = null;
            Image img = null;
            Bitmap bmp = null;

            try
            {
                img = imgList.Images[position];

                if (img != null)
                {
                    bmp = img as Bitmap;
                    if (bmp != null)
                    {
                        // GetHicon creates an unmanaged icon handle, and Icon.FromHandle does not
                        // take ownership of it.
                        icon = System.Drawing.Icon.FromHandle(bmp.GetHicon());
                    }
                }
            }
            catch
            {
                return null;
            }

            return icon;
        }

        /// <summary>
        /// Writes a Text file.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="content">File content to write.</param>
        /// <param name="append">Whether to append the contents to the file.</param>
        public static bool SaveTextFile(string fileName, string content, bool append)
        {
            StreamWriter writer = null;

            try
            {
                writer = new StreamWriter(fileName, append, System.Text.Encoding.Default);
                writer.Write(content);
                writer.Close();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Gets the Computer default browser file path.
        /// </summary>
        public static string GetDefaultBrowserFilePath()
        {
            string browserFilePath = string.Empty;
            RegistryKey classKey = null;

            try
            {
                //subkey
                classKey = Registry.ClassesRoot.OpenSubKey(@"HTTP\shell\open\command", false);

                //default registry value for keys
                browserFilePath = classKey.GetValue(null).ToString().ToLower().Replace("\"", "");

                //cut param
                if (!browserFilePath.EndsWith("exe"))
                    browserFilePath = browserFilePath.Substring(0, browserFilePath.LastIndexOf(".exe") + 4);
            }
            catch { browserFilePath = ""; }
            finally
            {
                if (classKey != null)
                    classKey.Close();
            }

            return browserFilePath;
        }

        /// <summary>
        /// Transforms XML into HTML using a XSLT file.
        /// </summary>
        /// <param name="xmlFile">The XML file path.</param>
        /// <param name="xslFile">The XSLT file path.</param>
        public static string RenderXmlToHtml(string xmlFile, string xslFile)
        {
            XslTransform xslt = null;
            XPathDocument xPathDoc = null;
            StringWriter writer = null;
            string html = "";

            try
            {
                //load XSLT and XML
                xslt = new XslTransform();
                xslt.Load(xslFile);
                xPathDoc = new XPathDocument(xmlFile);

                writer = new StringWriter();
                xslt.Transform(xPathDoc, null, writer, null);

                html = writer.ToString();
            }
            catch
            {
                html = "";
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }

            return html;
        }

        /// <summary>
        /// Returns the directories that exists inside a specific directory.
        /// </summary>
        /// <param name="directory">Directory path.</param>
        public static string[] GetSubDirectoryList(string directory)
        {
            string[] aux = null;

            try
            {
                aux = Directory.GetDirectories(directory);
            }
            catch
            {
                aux = null;
            }

            return aux;
        }

        /// <summary>
        /// Gets the default styles folder.
        /// </summary>
        public static string GetDefaultStyleDirectoryPath()
        {
            string path = "";

            path = Application.StartupPath + @"\styles\";

            return path;
        }
    }
}
