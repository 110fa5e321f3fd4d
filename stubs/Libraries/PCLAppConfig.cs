// Stand-in for PCLAppConfig (not served by the registry): reads the appSettings of the config
// stream the app hands it.
using System.Collections.Specialized;
using System.IO;
using System.Xml.Linq;

namespace PCLAppConfig
{
    public static class ConfigurationManager
    {
        public static NameValueCollection AppSettings { get; private set; } = new NameValueCollection();

        /// <summary>
        /// A null stream leaves the settings empty.
        /// </summary>
        public static void Initialise(Stream configStream)
        {
            AppSettings = new NameValueCollection();
            if (configStream == null)
            {
                return;
            }
            foreach (var add in XDocument.Load(configStream).Root.Element("appSettings")?.Elements("add") ?? new XElement[0])
            {
                AppSettings[(string)add.Attribute("key")] = (string)add.Attribute("value");
            }
        }
    }
}
