/*
 * Holds the fields of a license key as strings and maps them to and from XML. The root License
 * element has one child per field, plus an Attributes element whose children are free-form
 * name/value pairs. Reading is lenient: a missing element leaves its field at the default, and a
 * missing Attributes element leaves the dictionary empty. Dates use the fixed "yyyyMMdd HH:mm:ss"
 * form through PrepareDate and UnPrepareDate.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using Microsoft.Win32;

namespace QuataRo.Licensing
{
    class ApplicationKey
    {
        public string Version = "1.0";
        public string ApplicationName;
        public string ApplicationVersion;
        public string IssuedDate;
        public string ValidFrom;
        public string ValidTo;
        public string SubscriptionTo;
        public string PublisherName;
        public string KeyDescription;
        public string TrialPeriod;
        public string ComputerID;

        public Dictionary<string, string> Attributes = new Dictionary<string, string>();


        /// <summary>
        /// A null RootNode means the document element. The new element is returned so it can serve
        /// as a parent, as the Attributes container does.
        /// </summary>
        private XmlNode AddElement(String Name, String Value, XmlDocument xmldoc, XmlNode RootNode)
        {
            if (null == RootNode)
                RootNode = xmldoc.DocumentElement;
            XmlElement _el = xmldoc.CreateElement(Name);
            _el.InnerText = Value;
            RootNode.AppendChild(_el);
            return _el;
        }

        /// <summary>
        /// Convert object to XML format
        /// </summary>
        /// <returns></returns>
        public XmlDocument ToXML() 
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml("<License></License>");
            xmldoc.CreateXmlDeclaration("1.0", String.Empty, String.Empty);

            AddElement("Version", Version, xmldoc);
            AddElement("ApplicationName", ApplicationName, xmldoc);
            AddElement("ApplicationVersion", ApplicationVersion, xmldoc);
            AddElement("IssuedDate", IssuedDate, xmldoc);
            AddElement("ValidFrom", ValidFrom, xmldoc);
            AddElement("ValidTo", ValidTo, xmldoc);
            AddElement("TrialPeriod", TrialPeriod, xmldoc);
            AddElement("SubscriptionTo", SubscriptionTo, xmldoc);
            AddElement("KeyDescription", KeyDescription, xmldoc);
            AddElement("PublisherName", PublisherName, xmldoc);
            AddElement("ComputerID", ComputerID, xmldoc);

            // Each dictionary entry becomes a child element named by its key, so every key must be
            // a valid XML name or CreateElement throws.
            XmlNode _r = AddElement("Attributes", "", xmldoc);
            foreach (KeyValuePair<string, string> v in Attributes)
                AddElement(v.Key, v.Value, xmldoc, _r);


            return xmldoc;
        }

        private XmlNode AddElement(string p, string Version, XmlDocument xmlDoc)
        {
            return AddElement(p, Version, xmlDoc, null);
        }

        /// <summary>
        /// The XPath is evaluated relative to the root. A missing node causes a null dereference,
        /// which is swallowed, leaving dest unchanged.
        /// </summary>
        private static void TryReadElement(XmlDocument xmlDoc, string XPath, ref string dest)
        {
            try
            {
                dest = xmlDoc.DocumentElement.SelectSingleNode(XPath).InnerText;
            }
            catch { }
        }

        /// <summary>
        /// Load keyfile from XML object
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <returns></returns>
        public static ApplicationKey FromXML(XmlDocument xmlDoc)
        {
            ApplicationKey key = new ApplicationKey();
            TryReadElement(xmlDoc, "Version", ref key.Version);
            TryReadElement(xmlDoc, "ApplicationName", ref key.ApplicationName);
            TryReadElement(xmlDoc, "ApplicationVersion", ref key.ApplicationVersion);
            TryReadElement(xmlDoc, "IssuedDate", ref key.IssuedDate);
            TryReadElement(xmlDoc, "ValidFrom", ref key.ValidFrom);
            TryReadElement(xmlDoc, "ValidTo", ref key.ValidTo);
            TryReadElement(xmlDoc, "SubscriptionTo", ref key.SubscriptionTo);
            TryReadElement(xmlDoc, "TrialPeriod", ref key.TrialPeriod);
            TryReadElement(xmlDoc, "KeyDescription", ref key.KeyDescription);
            TryReadElement(xmlDoc, "PublisherName", ref key.PublisherName);
            TryReadElement(xmlDoc, "ComputerID", ref key.ComputerID);

            // If two children share a name, Add throws and the catch keeps only the entries added
            // before the duplicate.
            key.Attributes.Clear();
            try
            {
                foreach (XmlNode v in xmlDoc.DocumentElement.SelectSingleNode("Attributes").ChildNodes)
                {
                    key.Attributes.Add(v.Name, v.InnerText);
                }
            }
            catch { }
            return key;

        }

   
          public static string PrepareDate(DateTime dt)
         {
            return dt.ToString("yyyyMMdd HH:mm:ss");
         }

          public static DateTime UnPrepareDate(string dt) 
         {
             DateTime _val;
             // The string is trimmed and parsed with the current culture. If it does not match the
             // format, TryParseExact leaves DateTime.MinValue, and that is what is returned. A
             // null argument throws.
             DateTime.TryParseExact(dt.Trim(), "yyyyMMdd HH:mm:ss", null, DateTimeStyles.AssumeLocal, out _val);
             return _val;
         }
         
    }
}
