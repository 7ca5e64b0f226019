/*
 * Static helpers for the pre-installer: reading strings and objects from embedded resources,
 * building a cached user agent, opening a machine registry key, resizing fonts, fetching the
 * installer URL from a remote XML document, and cleaning a temp directory. Bitness is decided by
 * IntPtr.Size, so a 64-bit process gets the x64 installer and registry path. Resource and network
 * failures are swallowed and turned into empty or null results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Resources;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Drawing;
using System.Xml;
using System.Net;
using Microsoft.Win32;

namespace SolvoDex.PreInstaller {
    static class BELNERELUtility {
        /// <summary>
        /// Built on the first read of UserAgent and reused for the rest of the process.
        /// </summary>
        private static string m_userAgent = null;

        public static string UserAgent {
            get {
                if (m_userAgent == null) {
                    m_userAgent = "Italus/";

                    string[] splittedProductVersion = Application.ProductVersion.Split('.');

                    if (splittedProductVersion.Length >= 2)
                        m_userAgent += splittedProductVersion[0] + "." + splittedProductVersion[1];

                    m_userAgent += " (";

                    m_userAgent += "PreInstaller " + Application.ProductVersion + "; ";
                    m_userAgent += "Windows NT " + Environment.OSVersion.Version.Major + "." + Environment.OSVersion.Version.Minor + "; ";

                    // IntPtr.Size is 8 only in a 64-bit process; a 32-bit process on a 64-bit OS
                    // still reports x86.
                    if (IntPtr.Size == 8) {
                        if (Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE") == "IA64")
                            m_userAgent += "IA64; ";
                        else
                            m_userAgent += "x64; ";
                    } else
                        m_userAgent += "x86; ";

                    m_userAgent += Thread.CurrentThread.CurrentCulture.IetfLanguageTag;

                    m_userAgent += ")";
                }

                return m_userAgent;
            }
        }

        /// <summary>
        /// Returns the key read-only, or null when it is absent; a 64-bit process looks under
        /// Wow6432Node, where 32-bit registrations are redirected.
        /// </summary>
        public static RegistryKey GetHeleniRegistryKey() {
            RegistryKey machineRoot = Registry.LocalMachine;
            RegistryKey returnValue;

            if (IntPtr.Size == 8)
                returnValue = machineRoot.OpenSubKey(@"SOFTWARE\Wow6432Node\MellaDor\Heleni");
            else
                returnValue = machineRoot.OpenSubKey(@"Software\MellaDor\Heleni");

            machineRoot.Close();

            return returnValue;
        }

        /// <summary>
        /// Each call builds a new ResourceManager. A missing id yields null, while an exception
        /// during lookup yields String.Empty.
        /// </summary>
        public static string GetString(string id) {
            ResourceManager resourceManager = new ResourceManager("SolvoDex.PreInstaller.Properties.Resources",
                                                                  Assembly.GetExecutingAssembly());
            string returnValue = String.Empty;

            // An exception should never be thrown
            try {
                returnValue = resourceManager.GetString(id);
            }
            catch { }

            return returnValue;
        }

        public static object GetDownloadFormObject(string name) {
            ResourceManager resourceManager = new ResourceManager("SolvoDex.PreInstaller.DownloadForm",
                                                                  Assembly.GetExecutingAssembly());
            object returnValue = null;

            // An exception should never be thrown
            try {
                returnValue = resourceManager.GetObject(name);
            }
            catch { }

            return returnValue;
        }        

        /// <summary>
        /// Collects every resource whose key contains pattern, keyed by the numeric value of the
        /// key's last character: "Tip3" gets id 3. A non-digit last character gives -1, and two
        /// matches ending in the same digit make Add throw.
        /// </summary>
        public static Dictionary<int, object> GetResourceDict(CultureInfo containingCulture, string pattern) {
            Dictionary<int, object> retDict = new Dictionary<int,object>();
            ResourceManager res = new ResourceManager("SolvoDex.PreInstaller.Properties.Resources", Assembly.GetExecutingAssembly());
            ResourceSet resourceSet = res.GetResourceSet(containingCulture, true, true);

            foreach (System.Collections.DictionaryEntry item in resourceSet)
            {
                string key = item.Key.ToString();
                if (key.Contains(pattern))
                {
                    int id = (int) char.GetNumericValue(key[key.Length-1]);
                    retDict.Add(id, item.Value);
                }
            }
            return retDict;
        }

        /// <summary>
        /// Returns the same instance when font is null or already has the requested size; otherwise
        /// returns a new Font copying name, style, unit, charset and vertical flag.
        /// </summary>
        public static Font ChangeFontSize(Font font, double fontSize) {
            if (font != null) {
                if (font.Size != fontSize) {
                    font = new Font(font.Name,
                                        (float)fontSize,
                                        font.Style, font.Unit,
                                        font.GdiCharSet,
                                        font.GdiVerticalFont);
                }
            }

            return font;
        }

        public static string GetInstallerURL(string versionInfoURL) {
            return (IntPtr.Size == 8) ? Getx64InstallerURL(versionInfoURL) : Getx86InstallerURL(versionInfoURL);
        }

        public static string Getx86InstallerURL(string versionInfoURL) {
            return GetInstallerURL("x86", versionInfoURL);
        }

        public static string Getx64InstallerURL(string versionInfoURL) {
            return GetInstallerURL("x64", versionInfoURL);
        }

        /// <summary>
        /// Downloads the XML at versionInfoURL and returns the text of
        /// product/splitURL/&lt;version&gt;. A network error, a parse error or a missing node
        /// (which throws on the next dereference) all return String.Empty.
        /// </summary>
        private static string GetInstallerURL(string version, string versionInfoURL) {
            string returnValue = String.Empty;

            try {
                HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(versionInfoURL);
                XmlDocument versionInfo = new XmlDocument();

                using (WebResponse response = wr.GetResponse()) {
                    using (Stream stream = response.GetResponseStream())
                    using (XmlReader xr = XmlReader.Create(stream)) {
                        versionInfo.Load(xr);
                        XmlNode root = versionInfo.SelectSingleNode("product/splitURL");
                        XmlNode downloadNode = root.SelectSingleNode(version);
                        returnValue = downloadNode.InnerText;
                    }
                }
            }
            catch (Exception) {
            }

            return returnValue;
        }

        /// <summary>
        /// Path.GetTempPath ends with a separator, so the resource value becomes a subdirectory
        /// name.
        /// </summary>
        public static string GetTempPath() {
            return System.IO.Path.GetTempPath() + BELNERELUtility.GetString("TEMPDIR");
        }

        /// <summary>
        /// Waits one second, then removes the directory and everything in it; any failure, such as
        /// a missing directory, is ignored.
        /// </summary>
        public static void DeleteTempPath() {
            try {
                System.Threading.Thread.Sleep(1000);
                System.IO.Directory.Delete(GetTempPath(), true);
            }
            catch (Exception) {
            }
        }
    }
}
