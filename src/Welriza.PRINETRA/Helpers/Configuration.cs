using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Welriza.PRINETRA.Helpers
{
    /// <summary>
    /// Lazily loaded view of WelriZa.config in the application directory; each section is parsed
    /// on first access and cached.
    /// </summary>
    public class Configuration
    {
        private Dictionary<string, string> appSettings;
        private Dictionary<string, Dictionary<string, Dictionary<string, string>>> genericSettings;
        private Dictionary<string, Dictionary<string, Element>> nestedGenericSettings;
        const string configName = "WelriZa.config";
        private static Configuration instance;
        private Configuration()//Don't allow outside instatiation
        { }

        public static Configuration Instance
        {
            get
            {
                // Not thread-safe: two threads reaching this at once can each create an instance.
                if (instance == null)
                    instance = new Configuration();
                return instance;
            }
        }

        private string ConfigPath
        {
            get
            {
                // BaseDirectory ends with a separator, so the file name is appended directly.
                return AppDomain.CurrentDomain.BaseDirectory + configName;
            }
        }
        /// <summary>
        /// Dictionary of AppSettings and thier values
        /// </summary>
        public Dictionary<string, string> AppSettings
        {
            get
            {
                if (appSettings == null)
                {
                    appSettings = GetAppSettings();
                }
                return appSettings;
            }
        }
        /// <summary>
        /// Returns AppSetting value, if it exixts or null. 
        /// The variable defaultValue determines what to return if the key is missing.
        /// </summary>
        /// <param name="key">AppSetting key</param>
        /// <param name="defaultValue">Default value (i.e. returned if key doesn't exist in config file)</param>
        public string GetSetting(string key, string defaultValue)
        {
            // Keys are case-sensitive, as the dictionary uses the default comparer.
            if (AppSettings.ContainsKey(key))
            {
                return AppSettings[key];
            }
            return defaultValue;
        }
        /// <summary>
        /// Returns AppSetting value, if it exixts. 
        /// </summary>
        /// <param name="key">AppSetting key</param>
        public string GetSetting(string key)
        {
            return GetSetting(key, null);
        }
        /// <summary>
        /// To enable or disable exception representing missing AppsSetting configuration
        /// The value passed as a second argument should be true in order to throw an exception. 
        /// </summary>
        /// <param name="key">AppSetting key</param>
        /// <param name="throwException">Enables or disable exception for the missing configuration key</param>
        /// <exception cref="Exception">Thrown when the parameter throwException == true and the key is missing from WelriZa.config</exception>
        public string GetSetting(string key, bool throwException)
        {
            if (AppSettings.ContainsKey(key))
            {
                return AppSettings[key];
            }
            else if (throwException)
            {
                throw new Exception($"ConfigurationSetting {key} is missing in WelriZa.config");
            }
            return null;
        }
        /// <summary>
        /// Structure customConfig-configElement-configElementKey-configElementAttribute-value
        /// Example customConfig-rooms-room 1-roomNumber-A1001
        /// </summary>
        public Dictionary<string, Dictionary<string, Dictionary<string, string>>> GenericSettings
        {
            get
            {
                if (genericSettings == null)
                {
                    genericSettings = GetGenericSettings();
                }
                return genericSettings;
            }
        }

        public Dictionary<string, Dictionary<string, Element>> NestedGenericSettings
        {
            get
            {
                if (nestedGenericSettings == null)
                {
                    nestedGenericSettings = GetNestedGenericSettings();
                }
                return nestedGenericSettings;
            }
        }
        private Dictionary<string, string> GetAppSettings()
        {
            Dictionary<string, string> toReturn = new Dictionary<string, string>();
            // XDocument.Load throws if the file is missing, so the first settings access fails
            // without a config file.
            var doc = XDocument.Load(ConfigPath);
            var appSettings = doc
                .Element("configuration")
                .Element("appSettings")
                .Descendants();

            // Comments are skipped, and Add throws on a duplicate key; nested elements are also
            // taken as descendants.
            foreach (XElement item in appSettings)
            {
                toReturn.Add(item.Attribute("key").Value, item.Attribute("value").Value);
            }

            return toReturn;
        }
        private Dictionary<string, Dictionary<string, Dictionary<string, string>>> GetGenericSettings()
        {
            var toReturn = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();

            var doc = XDocument.Load(ConfigPath);

            var elements = doc
                 .Element("configuration")
                 .Elements()
                 .Where(n => (string)n.Attribute("type") == "generic");
            foreach (var element in elements)
            {
                toReturn.Add(element.Name.ToString(), new Dictionary<string, Dictionary<string, string>>());
                // Every descendant of a generic section needs a key attribute, or this throws; the
                // key attribute is also copied into the attribute dictionary.
                foreach (XElement node in element.Descendants())
                {
                    var attributes = node.Attributes();
                    Dictionary<string, string> attributeDictionary = new Dictionary<string, string>();
                    string key = node.Attribute("key").Value;
                    foreach (var item in attributes)
                    {
                        attributeDictionary.Add(item.Name.ToString(), item.Value);
                    }
                    toReturn[element.Name.ToString()].Add(key, attributeDictionary);
                }
            }
            return toReturn;
        }
        private Dictionary<string, Dictionary<string, Element>> GetNestedGenericSettings()
        {
            var toReturn = new Dictionary<string, Dictionary<string, Element>>();

            var doc = XDocument.Load(ConfigPath);

            var xElements = doc
                 .Element("configuration")
                 .Elements()
                 .Where(n => (string)n.Attribute("type") == "generic");
            foreach (var xElement in xElements)
            {
                toReturn.Add(xElement.Name.ToString(), new Dictionary<string, Element>());
                GetElement(toReturn[xElement.Name.ToString()], xElement.Elements());
            }
            return toReturn;
        }
        private void GetElement(Dictionary<string, Element> elementDic, System.Collections.Generic.IEnumerable<XNode> xElements)
        {
            // Elements without a key attribute are skipped together with their children.
            foreach (XElement node in xElements)
            {
                if (node.Attribute("key") != null)
                {
                    Element element = new Element();
                    elementDic.Add(node.Attribute("key").Value, element);
                    foreach (var attr in node.Attributes())
                    {
                        element.Attributes.Add(attr.Name.ToString(), attr.Value);
                    }
                    // ElementName is added after the XML attributes, so an attribute of that name
                    // makes Add throw.
                    element.Attributes.Add("ElementName", node.Name.ToString());
                    GetElement(element.Children, node.Elements());
                }
            }
        }
        public void ClearConfig()
        {
            // Only appSettings is reset; the generic sections stay cached until restart.
            appSettings = null;
        }
        public class Element
        {
            public Element()
            {
                Children = new Dictionary<string, Element>();
                Attributes = new Dictionary<string, string>();
            }
            public Dictionary<string, Element> Children { get; set; }
            public Dictionary<string, string> Attributes { get; set; }
        }
        /// <summary>
        /// An unknown key is not added, and the method still returns true after saving the
        /// unchanged file.
        /// </summary>
        public bool SaveAppSetting(string key, string value)
        {
            var doc = XDocument.Load(ConfigPath);

            var se = doc
                .Element("configuration")
                .Element("appSettings")
                .Descendants()
                .Where(el => (string)el.Attribute("key") == key)
                .FirstOrDefault();
            if (se != null)
            {
                se.Attribute("value").SetValue(value);
            }
            doc.Save(ConfigPath);
            return true;
        }
    }
}
