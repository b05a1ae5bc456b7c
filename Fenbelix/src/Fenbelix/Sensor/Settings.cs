/*
 * Holds the sensor configuration and loads it from XML or saves it back. ReadSettings maps a
 * profile name to a file, and FromFile falls back to default values when that file is absent or
 * cannot be read. The file name is remembered so that ToFile() writes back to the same place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Fenbelix.Sensor.Aggregation;
using Fenbelix.Sensor.Export;

namespace Fenbelix.Sensor
{
    [Serializable, Obfuscation(ApplyToMembers = true, Exclude = true)]
    [XmlRoot("Settings")]
    public class Settings
    {

        private string profile = String.Empty;
        /// <summary>
        /// A get-only property, so XmlSerializer neither saves nor restores it. Only ReadSettings
        /// sets it.
        /// </summary>
        public string Profile { get { return profile; } }
        /// <summary>
        /// Private, so it stays out of the XML. FromFile sets it for the parameterless ToFile.
        /// </summary>
        private String Filename = String.Empty;
        public Settings() { }

        public CaptureMode CaptureMode;
        public bool CaptureAll;
        public FlowCacheOptions FlowCache = new FlowCacheOptions();
        public AggregationSchemeOptions AggregationScheme = new AggregationSchemeOptions();
        public FlowExportOptions FlowExport = new FlowExportOptions();
        public bool DetectNextHopAddress;
        [NonSerialized]
        public bool ShowDroppedPackets;
        public SerializableDictionary<string, InterfaceSettings> Interfaces = new SerializableDictionary<string, InterfaceSettings>();
        public string RemoteHost = "localhost";
        public int RemotePort = 2055;


        public bool IsDebugProfile()
        {
            return profile == "debug";
        }

        public void ToFile()
        {
            // A Settings object made with new Settings() has an empty Filename here.
            ToFile(Filename);
        }

        public void ToFile(String Filename)
        {
            // create directory if not exists
            String dir = Path.GetDirectoryName(Filename) + Path.DirectorySeparatorChar;
            // The appended separator makes GetDirectoryName return the directory itself, so
            // "C:\data\p.xml" gives "C:\data\" and then "C:\data" is created.
            if (!Directory.Exists(dir)) Directory.CreateDirectory(Path.GetDirectoryName(dir));
            XmlSerializer xmlser = new XmlSerializer(typeof(Settings));
            StreamWriter wr = new StreamWriter(Filename);
            xmlser.Serialize(wr, this);
            wr.Close();
        }

        public static Settings ReadSettings(string profile)
        {
            // Places the profile file under the common application data folder, so the profile
            // "debug" maps to a file named debug.xml there.
            string filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"QuataRo\fSonar\" + profile + ".xml");
            Settings s = Settings.FromFile(filename);
            s.profile = profile;
            return s;
        }

        public static Settings FromFile(String Filename)
        {
            Settings s;
            try
            {
                if (File.Exists(Filename))
                {
                    XmlSerializer xmlser = new XmlSerializer(typeof(Settings));
                    using (FileStream fs = new FileStream(Filename, FileMode.Open))
                    {
                        s = (Settings)xmlser.Deserialize(fs);
                        fs.Close();
                    }
                }
                else
                    s = new Settings();
            }
            catch
            {
                s = new Settings();
            }
            s.Filename = Filename;
            return s;
        }
    }
}
