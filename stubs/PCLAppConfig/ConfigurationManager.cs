// Stand-in for PCLAppConfig.ConfigurationManager: reads the <appSettings> of an app.config stream.
using System.Collections.Specialized;
using System.IO;
using System.Xml.Linq;

namespace PCLAppConfig
{
    public static class ConfigurationManager
    {
        public static NameValueCollection AppSettings { get; private set; } = new NameValueCollection();

        public static void Initialise(Stream configStream)
        {
            var settings = new NameValueCollection();
            var config = XDocument.Load(configStream);
            foreach (var add in config.Root?.Element("appSettings")?.Elements("add") ?? new XElement[0])
            {
                settings[(string)add.Attribute("key")] = (string)add.Attribute("value");
            }
            AppSettings = settings;
        }
    }
}
