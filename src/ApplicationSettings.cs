/*
 * Supplies the web services address, using a value from the embedded resources as the default and
 * replacing it with the value in an XML settings file when that file exists and can be read. The
 * constructor sets the default before calling Deserialize, so a missing or unparsable file leaves
 * the resource value in place.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace SolvoDex.PreInstaller {
    public class ApplicationSettings
    {
        public class ApplicationSettingsData
        {
            public string WebServicesAddress;
        }

        /// <summary>
        /// Deserialize replaces this object as a whole, so a settings file without a
        /// WebServicesAddress element yields null rather than the resource default.
        /// </summary>
        private ApplicationSettingsData m_appSettingsData = new ApplicationSettingsData();

        private String m_settingsFileName;

        private XmlSerializer m_xs = new XmlSerializer(typeof(ApplicationSettingsData));

        public string WebServicesAddress {
            get { return m_appSettingsData.WebServicesAddress; }
        }

        public ApplicationSettings(string settingsFileName) {
            m_appSettingsData.WebServicesAddress = BELNERELUtility.GetString("WEBSERVICES_INFO_URL");
            m_settingsFileName = settingsFileName;
            Deserialize();
        }

        private void Deserialize() {
            if (!File.Exists(m_settingsFileName)) {
                // Settings file is not present, no worries
                return;
            }

            try {
                using (Stream stream = File.OpenRead(m_settingsFileName)) {
                    m_appSettingsData = (ApplicationSettingsData)m_xs.Deserialize(stream);
                }
            }
            catch (InvalidOperationException) {
                // Normally, this should never happen
            }
        }
    }
}
