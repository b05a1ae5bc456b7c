/*
 * Holds a license key's fields and turns them into an XML document and back. It also checks a
 * license loaded from an encrypted, XML-signed file against a processor identifier, validity
 * dates, a trial period and a subscription date. ApplicationLicense needs an RSA public key first,
 * from a constructor or ImportKey. Load then finds the key file through the registry, falling back
 * to trial.key beside the executable, and decrypts it with a Rijndael key derived from the RSA
 * modulus. It checks the XML signature with that RSA key, and only on success replaces the current
 * key with ApplicationKey.FromXML. Verify then compares that key with the clock, HardwareInfo's
 * computer ID and a trial start date kept under an encoded registry entry.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace QuataRo.Licensing
{
    /// <summary>
    /// Names shared by serialization and lookup: ComputerID is the XML element name in both ToXML
    /// and FromXML, so renaming it stops existing key files from yielding a computer ID.
    /// </summary>
    public static class WellKnownAttributes
    {
        public static string Owner = "owner";
        public static string Serial = "serial";
        public static string Version = "Version";
        public static string ApplicationName = "ApplicationName";
        public static string ApplicationVersion = "ApplicationVersion";
        public static string Contact = "Contact";
        public static string Address = "Address";
        public static string Email = "Email";
        public static string ComputerID = "ComputerID";
        public static string UploadAddress = "http://activation.example/activation/ar.php";
    }
    /// <summary>
    /// Dates are kept as strings in PrepareDate format, and an empty string means the limit is not
    /// set, which Verify and GetExpireDate treat as no limit.
    /// </summary>
    public class ApplicationKey
    {
        public string Version = "1.0";
        public string ApplicationName = "";
        public string ApplicationVersion = "";
        public string IssuedDate = "";
        public string ValidFrom = "";
        public string ValidTo = "";
        public string SubscriptionTo = "";

        public string PublisherName = "";
        public string KeyDescription = "";
        /// <summary>
        /// Holds a whole number of days, parsed later by Int32.Parse or Convert.ToInt32, so
        /// non-numeric text throws there; for example "30" ends the trial 30 days after the
        /// registry start date.
        /// </summary>
        public string TrialPeriod = ""; //this identifies trial key because there is a trial count
        public string ComputerID = "";

        /// <summary>
        /// Each entry becomes a child element named by its key, so keys must be valid XML names or
        /// CreateElement throws inside ToXML.
        /// </summary>
        public Dictionary<string, string> Attributes = new Dictionary<string, string>();

        /// <summary>
        /// Appends a new text element to RootNode, or to the document's root License element when
        /// RootNode is null, and returns it so callers can nest further children under it.
        /// </summary>
        private XmlNode AddElement(string Name, string Value, XmlDocument xmldoc, XmlNode RootNode)
        {
            if (RootNode == null) RootNode = xmldoc.DocumentElement;

            XmlElement additional;
            additional = xmldoc.CreateElement(Name);
            additional.InnerText = Value;
            RootNode.AppendChild(additional);

            return additional;
        }

        public string GetAttribute(string name, string defaultvalue = "")
        {
            string result = defaultvalue;
            Attributes.TryGetValue(name, out result);
            return result;
        }

        /// <summary>
        /// FromXML finds elements by name, so element order here does not matter for reading back,
        /// but the document carries no signature; Load only accepts a file that has one.
        /// </summary>
        public XmlDocument ToXML()
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml("<License></License>");
            XmlDeclaration xmldecl;
            xmldecl = xmldoc.CreateXmlDeclaration("1.0", "", "");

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
            AddElement(WellKnownAttributes.ComputerID, ComputerID, xmldoc);

            // Nests every dictionary entry under one container, e.g. Contact=x produces
            // <Attributes><Contact>x</Contact></Attributes>.
            XmlNode Attributeointer = AddElement("Attributes", "", xmldoc);

            foreach (KeyValuePair<string, string> att in Attributes)
            {
                AddElement(att.Key, att.Value, xmldoc, Attributeointer);
            }
            return xmldoc;
        }
        /// <summary>
        /// Shorthand that appends to the document root.
        /// </summary>
        private XmlNode AddElement(string p, string Version, XmlDocument xmlDoc)
        {
            return AddElement(p, Version, xmlDoc, null);
        }

        /// <summary>
        /// Copies the inner text of the first match of XPath under the root into dest; a missing
        /// element makes SelectSingleNode return null, the exception is swallowed and dest keeps
        /// its default, so Version stays "1.0".
        /// </summary>
        private static void TryReadElement(XmlDocument xmlDoc, string XPath, ref string dest)
        {
            try
            {
                dest = xmlDoc.DocumentElement.SelectSingleNode(XPath).InnerText;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads each field independently, so a file lacking some elements still loads with
        /// defaults for those fields; elements with other names are ignored.
        /// </summary>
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
            TryReadElement(xmlDoc, WellKnownAttributes.ComputerID, ref key.ComputerID);

            key.Attributes.Clear();

            // A missing Attributes element leaves the dictionary empty. A duplicate child name
            // makes Add throw, which ends the loop and keeps only the entries read before it.
            try
            {
                foreach (XmlNode node in xmlDoc.DocumentElement.SelectSingleNode("Attributes").ChildNodes)
                {
                    key.Attributes.Add(node.Name, node.InnerText);
                }
            }
            catch
            {
            }

            return key;
        }

        /// <summary>
        /// Year, month and day digits, a space, then 24-hour time; UnPrepareDate must use the same
        /// pattern to read it back.
        /// </summary>
        public static string PrepareDate(DateTime dt)
        {
            return dt.ToString("yyyyMMdd HH:mm:ss");
        }

        /// <summary>
        /// When parsing fails, TryParseExact leaves DateTime.MinValue. Callers compare it like any
        /// date, so an unreadable ValidTo counts as already passed and an unreadable ValidFrom as
        /// already reached; a null argument throws at Trim.
        /// </summary>
        public static DateTime UnPrepareDate(string dt)
        {
            DateTime result;
            DateTime.TryParseExact(dt.Trim(), "yyyyMMdd HH:mm:ss", null, System.Globalization.DateTimeStyles.AssumeLocal, out result);
            return result;
        }

    }
    /// <summary>
    /// Wraps one loaded key with the RSA public key used to check it; an instance is meant to be
    /// built with a key, loaded, then verified.
    /// </summary>
    public class ApplicationLicense
    {
        /// <summary>
        /// Serves two roles in Load: it verifies the XML signature, and its modulus in hex is the
        /// password from which the file's decryption key is derived.
        /// </summary>
        private RSAParameters RSAKey;
        /// <summary>
        /// Replaced only when Load finds a valid signature; a failed Load leaves the previous key
        /// in place.
        /// </summary>
        private ApplicationKey CurrentKey = new ApplicationKey();

        public ApplicationLicense()
        {
        }

        public ApplicationLicense(string xmlkeystring)
        {
            ImportKey(xmlkeystring);
        }

        public ApplicationLicense(RSAParameters rsakey)
        {
            ImportKey(rsakey);
        }

        public ApplicationKey Key
        {
            get
            {
                return CurrentKey;
            }
        }

        public bool ImportKey(RSAParameters key)
        {
            RSAKey = key;
            return true;
        }

        /// <summary>
        /// ExportParameters(false) keeps only the public part, which is all signature checking
        /// needs; malformed key XML throws from FromXmlString instead of returning false.
        /// </summary>
        public bool ImportKey(string xmlstring)
        {
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(xmlstring);
            RSAKey = rsa.ExportParameters(false);
            return true;
        }

        /// <summary>
        /// Retrieve the file names of the currently used key files.
        /// </summary>
        public List<string> GetCurrentKeyFiles(string ApplicationName, RegistryKey RegistrySection = null)
        {
            // Returns the data of each value under the LicenseKey subkey, in registry enumeration
            // order. If the subkey is missing, OpenSubKey gives null, the loop throws, and only
            // the trial.key path is returned; an existing subkey with no values gives an empty
            // list.
            List<string> result = new List<string>();
            if (RegistrySection == null) RegistrySection = Registry.LocalMachine;

            RegistryKey sRegKey = RegistrySection.OpenSubKey(string.Format(@"SOFTWARE\QuataRo\{0}\LicenseKey", ApplicationName), RegistryKeyPermissionCheck.ReadSubTree);

            try
            {
                foreach(string a in sRegKey.GetValueNames())
                {
                    result.Add(sRegKey.GetValue(a).ToString());
                }
            }
            catch
            {
                result.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "trial.key"));
            }

            return result;
        }

        /// <summary>
        /// Set new key file. If unable to change the setting, returns false. Must usually run elevated.
        /// </summary>
        public static bool SetCurrentKeyFile(string ApplicationName, RegistryKey RegistrySection, string FileName)
        {
            // Registry.SetValue needs a path starting with the hive name, e.g.
            // HKEY_LOCAL_MACHINE\SOFTWARE\QuataRo\App\LicenseKey.
            string fullregkey = string.Format(@"{0}\SOFTWARE\QuataRo\{1}\LicenseKey", RegistrySection.Name, ApplicationName);

            try
            {
                Microsoft.Win32.Registry.SetValue(fullregkey, "Filename", FileName, RegistryValueKind.String);
                return true;
            }
            catch (Exception)
            {
                // When the direct write fails, for example without rights under
                // HKEY_LOCAL_MACHINE, a helper beside the executable is started with the runas
                // verb, which asks for elevation. Embedded quotes are backslash-escaped so each
                // argument stays one token.
                ProcessStartInfo sInfo = new ProcessStartInfo();
                sInfo.UseShellExecute = true;
                sInfo.WorkingDirectory = Environment.CurrentDirectory;
                sInfo.FileName = Path.Combine(Application.StartupPath, "uacprocessor.exe");
                sInfo.Arguments = string.Format(@"writereg ""{0}"" ""Filename"" ""{1}""", fullregkey.Replace("\"", "\\\""), (FileName ?? "").Replace("\"", "\\\""));
                sInfo.Verb = "runas";

                try
                {
                    var sProc = Process.Start(sInfo);
                    sProc.WaitForExit();
                    // Only exit code 1 counts as failure; a declined elevation prompt makes
                    // Process.Start throw, which also ends in false.
                    if (sProc.ExitCode == 1) throw new Exception("Failed to write registry.");
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Load and decrypt previously generated license file.
        /// </summary>
        public bool Load(string ApplicationName, RegistryKey RegistrySection)
        {
            // Any failure while reading the Filename value falls back to trial.key. A
            // Load(FileName) that returns false does not fall back, because it reports failure
            // without throwing. Monitor is reentrant, so the nested Load can take the same lock.
            try
            {
                Monitor.Enter(this);

                RegistryKey sRegKey = RegistrySection.OpenSubKey(string.Format(@"SOFTWARE\QuataRo\{0}\LicenseKey", ApplicationName));

                string FileName = sRegKey.GetValue("Filename").ToString();
                return Load(FileName);
            }
            catch
            {
                try
                {
                    return Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "trial.key"));
                }
                catch
                {
                    return false;
                }
            }
            finally
            {
                Monitor.Exit(this);
            }

        }

        public bool Load(string Filename)
        {
            try
            {
                Monitor.Enter(this);

                XmlDocument xmldoc = new XmlDocument();
                // A null resolver stops parsing from fetching external resources such as DTDs.
                xmldoc.XmlResolver = null;
                RSACryptoServiceProvider sRSaCp = new RSACryptoServiceProvider();
                sRSaCp.ImportParameters(RSAKey);

                RijndaelManaged crypto = new RijndaelManaged();
                using (FileStream fs = new FileStream(Filename, FileMode.Open))
                {
                    // These settings must match the ones that wrote the file: Rijndael with
                    // 256-bit key and block, ECB, and a PBKDF2 key from the modulus as dashless
                    // uppercase hex plus the static salt; KeySize >> 3 gives 32 key bytes.
                    crypto.KeySize = 256;
                    crypto.BlockSize = 256;
                    crypto.Mode = CipherMode.ECB;
                    var key = new Rfc2898DeriveBytes(BitConverter.ToString(RSAKey.Modulus).Replace("-", String.Empty), salt).GetBytes(crypto.KeySize >> 3);

                    StreamReader fw = new StreamReader(new CryptoStream(fs, crypto.CreateDecryptor(key, salt), CryptoStreamMode.Read));
                    xmldoc.LoadXml(fw.ReadToEnd());
                    fw.Close();
                    fs.Close();
                }

                // A file without an XMLDSig Signature element gives null here, LoadXml throws, and
                // Load returns false.
                SignedXml sSXML = new SignedXml(xmldoc);
                sSXML.LoadXml((XmlElement)xmldoc.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#")[0]);
                bool result = sSXML.CheckSignature(sRSaCp);

                // Only a signature that verifies against RSAKey lets the file's contents become
                // the current key.
                if (result)
                {
                    CurrentKey = ApplicationKey.FromXML(xmldoc);
                    return true;
                }
                else return false;

            }
            catch
            {
                return false;
            }
            finally
            {
                Monitor.Exit(this);
            }
        }


        /// <summary>
        /// The subkey path is kept as an encoded format string, decoded at run time and filled with
        /// the encoded application name; the same encoded name is the value name. Any failure
        /// yields the fixed early fallback date, so a trial then counts from that date and normally
        /// reads as expired.
        /// </summary>
        private DateTime GetTrialStartDate()
        {
            DateTime dt = new DateTime(2000, 1, 1);
            try
            {
                dt = ApplicationKey.UnPrepareDate(DecodeString(Registry.LocalMachine.OpenSubKey(string.Format(DecodeString("g4ED+LGAirbdrXtb785hjRHlbfgUp/a8Wu5XE/a51FBcC5Fv7NblGoAl5mVBlYuDh0WBpzreYMhH+ny5ILtt0A=="), EncodeString(CurrentKey.ApplicationName))).GetValue(EncodeString(CurrentKey.ApplicationName)).ToString()));
            }
            catch { }
            return dt;
        }

        /// <summary>
        /// Writes to the same encoded location GetTrialStartDate reads. There is no catch, so a
        /// missing subkey, where OpenSubKey gives null, or a failed write throws to the caller.
        /// </summary>
        public static void SetTrialStartDate(DateTime dt, string ApplicationName)
        {
            Registry.LocalMachine.OpenSubKey(string.Format(DecodeString("g4ED+LGAirbdrXtb785hjRHlbfgUp/a8Wu5XE/a51FBcC5Fv7NblGoAl5mVBlYuDh0WBpzreYMhH+ny5ILtt0A=="), EncodeString(ApplicationName))).SetValue(EncodeString(ApplicationName), ApplicationKey.PrepareDate(dt));
        }

        /// <summary>
        /// Gets expire date: minimum of 1) trial period end or 2) key expiration
        /// </summary>
        public DateTime? GetExpireDate()
        {
            DateTime? result = null;
            if (!string.IsNullOrEmpty(CurrentKey.TrialPeriod))
            {
                DateTime dt = GetTrialStartDate();
                result = dt.AddDays(Int32.Parse(CurrentKey.TrialPeriod));
            }
            if (!string.IsNullOrEmpty(CurrentKey.ValidTo))
            {
                if (result == null || result > ApplicationKey.UnPrepareDate(CurrentKey.ValidTo)) result = ApplicationKey.UnPrepareDate(CurrentKey.ValidTo);
            }
            return result;
        }
                
        /// <summary>
        /// Shared by EncodeString, DecodeString and Load; changing it makes existing key files and
        /// encoded registry entries unreadable.
        /// </summary>
        private static byte[] salt = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };

        /// <summary>
        /// Key, salt and ECB mode are fixed, so the same input gives the same Base64 output each
        /// time. That is why an encoded name can serve as a registry value name and be found again;
        /// any exception returns null.
        /// </summary>
        public static string EncodeString(string strToEncode)
        {
            try
            {
                RijndaelManaged crypto = new RijndaelManaged();

                using (var ms = new MemoryStream())
                {
                    crypto.KeySize = 256;
                    crypto.BlockSize = 256;
                    crypto.Mode = CipherMode.ECB;

                    var key = new Rfc2898DeriveBytes(Convert.ToBase64String(salt), salt).GetBytes(crypto.KeySize >> 3);
                    var cs = new CryptoStream(ms, crypto.CreateEncryptor(key, salt), CryptoStreamMode.Write);
                    StreamWriter swEncrypt = new StreamWriter(cs);

                    swEncrypt.Write(strToEncode);
                    swEncrypt.Flush();
                    swEncrypt.Close();
                    cs.Close();
                    ms.Close();

                    // MemoryStream.ToArray still returns the written bytes after the stream is
                    // closed.
                    return Convert.ToBase64String(ms.ToArray());
                }

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Inverse of EncodeString; invalid Base64 or padding returns null, which makes callers
        /// such as GetTrialStartDate fail inside their own try.
        /// </summary>
        public static string DecodeString(string strToDecode)
        {
            try
            {
                RijndaelManaged crypto = new RijndaelManaged();
                crypto.KeySize = 256;
                crypto.BlockSize = 256;
                crypto.Mode = CipherMode.ECB;

                using (var ms = new MemoryStream(Convert.FromBase64String(strToDecode)))
                {
                    var key = new Rfc2898DeriveBytes(Convert.ToBase64String(salt), salt).GetBytes(crypto.KeySize >> 3);
                    var cs = new CryptoStream(ms, crypto.CreateDecryptor(key, salt), CryptoStreamMode.Read);

                    StreamReader srDecrypt = new StreamReader(cs);
                    string result = srDecrypt.ReadToEnd();
                    srDecrypt.Close();
                    ms.Close();
                    return result;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Passing no release date skips the subscription check.
        /// </summary>
        public enumVerifyResult Verify()
        {
            return Verify(null );
        }

        /// <summary>
        /// Forwards to the release-date overload.
        /// </summary>
        public enumVerifyResult Verify(DateTime? ThisApplicationReleaseDate, System.Data.SqlClient.SqlConnection cn)
        {
            return Verify(ThisApplicationReleaseDate);
        }

        /// <summary>
        /// Checks run in this order and the first failure is returned: computer ID, ValidFrom,
        /// ValidTo, trial, subscription. Both a not-yet-valid and a past key return KeyExpired.
        /// </summary>
        public enumVerifyResult Verify(DateTime?ThisApplicationReleaseDate)
        {
            if (CurrentKey == null) throw new Exception("Activation key is not loaded");

            //computer ID verify
            if (!string.IsNullOrEmpty(CurrentKey.ComputerID))
            {
                // string.Compare is case-sensitive here, so the stored ID must match the processor
                // identifier's exact casing.
                if (string.Compare(CurrentKey.ComputerID, HardwareInfo.GetComputerID()) != 0) return enumVerifyResult.InvalidComputerID;
            }

            if (CurrentKey.ValidFrom.Length > 0)
            {
                if (ApplicationKey.UnPrepareDate(CurrentKey.ValidFrom) > DateTime.Now) return enumVerifyResult.KeyExpired;
            }

            if (CurrentKey.ValidTo.Length > 0)
            {
                if (ApplicationKey.UnPrepareDate(CurrentKey.ValidTo) < DateTime.Now) return enumVerifyResult.KeyExpired;
            }

            //trial
            if (CurrentKey.TrialPeriod != null && CurrentKey.TrialPeriod.Length > 0)
            {
                DateTime dt = GetTrialStartDate();
                // Convert.ToInt32 throws on non-numeric text, so a malformed TrialPeriod surfaces
                // as an exception rather than a result.
                if (dt.AddDays(Convert.ToInt32(CurrentKey.TrialPeriod)) < DateTime.Now)
                {
                    return enumVerifyResult.TrialExpired;
                }
            }

            //Product Release date
            if (ThisApplicationReleaseDate != null)
            {
                // With SubscriptionTo S, a release date after S gives SubscriptionExpired; an
                // earlier one passes.
                if (!string.IsNullOrEmpty(CurrentKey.SubscriptionTo))
                {
                    if (ThisApplicationReleaseDate > ApplicationKey.UnPrepareDate(CurrentKey.SubscriptionTo)) return enumVerifyResult.SubscriptionExpired;
                }
            }
            return enumVerifyResult.OK;
        }
    }

    /// <summary>
    /// Provides methods for retrieval of hardware identifiers (used in license key verification).
    /// </summary>
    class HardwareInfo
    {
        /// <summary>
        /// The computer ID is the processor identifier alone, so any change here changes the value
        /// every issued key's ComputerID must equal.
        /// </summary>
        public static string GetComputerID()
        {
            return GetCPUID();
        }

        /// <summary>
        /// A WMI lookup by device id such as C:; a missing drive throws.
        /// </summary>
        public static string GetVolumeSerial(string strDriveLetter = "C")
        {
            ManagementObject disk = new ManagementObject(string.Format("win32_logicaldisk.deviceid=\"{0}:\"", strDriveLetter));
            disk.Get();
            return disk["VolumeSerialNumber"].ToString();
        }

        /// <summary>
        /// Returns the MAC of the first IP-enabled adapter WMI enumerates, or "" when none is
        /// enabled.
        /// </summary>
        public static string GetMACAddress()
        {
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            String MACAddress = null;
            foreach (ManagementObject mo in moc)
            {

                if ((bool)mo["IPEnabled"] == true)
                {
                    MACAddress = mo["MacAddress"].ToString();

                    mo.Dispose();
                    return MACAddress;
                }
                else
                {
                    mo.Dispose();
                }
            }
            return "";

        }

        /// <summary>
        /// Returns the serial of the first physical medium. If that first entry has no serial, it
        /// returns the C: volume serial instead, and null when WMI lists no physical media.
        /// </summary>
        public static string getHDDID()
        {
            string strResult = null;
            ArrayList IList = new ArrayList();
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
            foreach (ManagementObject wmi_HD in searcher.Get())
            {
                wmi_HD["Model"].ToString();
                wmi_HD["InterfaceType"].ToString();
                IList.Add(wmi_HD["Model"].ToString());
                break;
            }
            ManagementObjectSearcher searcher2 = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
            foreach (ManagementObject wmi_HD2 in searcher2.Get())
            {
                if (wmi_HD2["SerialNumber"] != null)
                {
                    strResult = wmi_HD2["SerialNumber"].ToString();
                    break;
                }
                else
                {
                    strResult = GetVolumeSerial("C");
                    break;
                }
            }

            return strResult;
        }
        /// <summary>
        /// Only the first processor WMI returns is used; a machine without instances yields "", and
        /// a null ProcessorId throws.
        /// </summary>
        public static string GetCPUID()
        {
            ManagementClass mc = new ManagementClass("Win32_Processor");

            foreach (ManagementObject mo in mc.GetInstances())
            {
                var result = mo.Properties["ProcessorId"].Value.ToString();
                mo.Dispose();
                return result;
            }

            return "";
        }


        // Shows how to get the Main Board (Base Board) Information for the local computer
        static void GetMBID(string[] args)
        {
            ManagementScope scope = new ManagementScope("\\\\" +
                Environment.MachineName + "\\root\\cimv2");

            scope.Connect();

            // Get the object on the local machine
            ManagementPath Path = new ManagementPath("Win32_BaseBoard.Tag=\"Base Board\"");
            ManagementObject MObject = new ManagementObject(scope, Path, new ObjectGetOptions());
            
            foreach (PropertyData PrpData in MObject.Properties)
            {
                Console.WriteLine("{0,-25}{1}",
                    PrpData.Name,
                    Convert.ToString(PrpData.Value));
            }
        }
    }

    /// <summary>
    /// Verify key result
    /// </summary>
    public enum enumVerifyResult
    {
        /// <summary>
        /// Results returned by Verify.
        /// </summary>
        OK,
        InvalidSign,
        InvalidComputerID,
        TrialExpired,
        KeyExpired,
        SubscriptionExpired
    }
}
