/*
 * Checks signed license files. An RSA public key is imported from XML or from parameters. Load
 * decrypts the key file with a Rijndael key derived from the RSA modulus, checks its XML digital
 * signature against that RSA key, and only then replaces CurrentKey. Verify checks the loaded key
 * in a fixed order (computer ID, validity window, trial period, subscription) and returns the
 * first failure. The trial start is kept under the local machine registry, at a name built with
 * EncodeString, which like DecodeString uses one fixed derived key and returns null on failure.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Security.Cryptography;
using System.Linq;
using System.Security.Cryptography.Xml;
using Microsoft.Win32;

namespace QuataRo.Licensing
{
    class ApplicationLicense
    {
        public enum enumVerifyResult { OK, InvalidSign, InvalidComputerID, TrialExpired, KeyExpired, SubscriptionExpired };
        /// <summary>
        /// Only the public parts are kept, because the XML import exports with
        /// includePrivateParameters false.
        /// </summary>
        private RSAParameters RSAKey;
        /// <summary>
        /// Starts as an empty key and is replaced only when Load verifies a signature.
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
            get { return CurrentKey; }
        }

        public bool ImportKey(RSAParameters key)
        {
            RSAKey = key;
            return true;
        }

        public bool ImportKey(string xmlstring)
        {
            RSACryptoServiceProvider rk = new RSACryptoServiceProvider();
            rk.FromXmlString(xmlstring);
            RSAKey = rk.ExportParameters(false);
            return true;
        }

        /// <summary>
        /// If the subkey or its Filename value is missing, the null dereference is caught and the
        /// path of trial.key in the application base directory is returned.
        /// </summary>
        public string GetCurrentKeyFile(string ApplicationName, RegistryKey RegistrySection)
        {
            // Registry path: SOFTWARE\QuataRo\<ApplicationName>\LicenseKey, value "Filename".
            RegistryKey key = RegistrySection.OpenSubKey(string.Format(@"{0}\{1}\LicenseKey", "SOFTWARE\\QuataRo", ApplicationName));
            try
            {
                return key.GetValue("Filename").ToString();
            }
            catch 
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"trial.key");
            }
        }

        public static bool SetCurrentKeyFile(string ApplicationName, RegistryKey RegistrySection, string FileName)
        {
            // The writable subkey opened here does not decide where the value goes.
            // Registry.SetValue writes through its own full HKEY_LOCAL_MACHINE path, and any
            // exception, such as denied write access, gives false.
            RegistryKey key = RegistrySection.OpenSubKey(string.Format(@"{0}\{1}\LicenseKey", "SOFTWARE\\QuataRo", ApplicationName), true);
            try
            {
                Registry.SetValue(string.Format(@"HKEY_LOCAL_MACHINE\{0}\{1}\LicenseKey", "Software\\QuataRo", ApplicationName), 
                    "Filename", 
                    FileName, Microsoft.Win32.RegistryValueKind.String);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public bool Load(string ApplicationName, RegistryKey RegistrySection)
        {
            // The registry lookup comes first, and any failure in it falls back to trial.key.
            // Load(string) enters the same monitor again, which Monitor allows because it is
            // reentrant.
            try
            {
                System.Threading.Monitor.Enter(this);
                RegistryKey skey = RegistrySection.OpenSubKey(string.Format(@"{0}\{1}\LicenseKey", "SOFTWARE\\QuataRo", ApplicationName));
                return Load(skey.GetValue("Filename").ToString());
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
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Shared by Load, EncodeString and DecodeString, both as the key-derivation salt and as
        /// the IV argument.
        /// </summary>
        static byte[] salt = new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07 };

        public bool Load(string Filename)
        {
            try
            {
                System.Threading.Monitor.Enter(this);


                RSACryptoServiceProvider rk = new RSACryptoServiceProvider();
                rk.ImportParameters(RSAKey);


                RijndaelManaged cryptokey = new RijndaelManaged();
                FileStream fs = new FileStream(Filename, FileMode.Open);

                cryptokey.KeySize = 256;
                cryptokey.BlockSize = 256;
                cryptokey.Mode = CipherMode.ECB;


                // The password is the modulus bytes as uppercase hex with the dashes removed.
                // KeySize >> 3 is 256 / 8 = 32 bytes of key.
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(BitConverter.ToString(RSAKey.Modulus).Replace("-", string.Empty), salt);
                byte[] key = pdb.GetBytes(cryptokey.KeySize >> 3);
                StreamReader ss = new StreamReader(new CryptoStream(fs, cryptokey.CreateDecryptor(key, salt), CryptoStreamMode.Read));
    
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, loading the document does not fetch any external resource.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(ss.ReadToEnd());
                ss.Close();
                fs.Close();
                SignedXml signedXml = new SignedXml(xmlDoc);
                // Takes the first Signature element in the XMLDSig namespace. If there is none,
                // the indexer yields null, LoadXml throws, and the catch returns false.
                signedXml.LoadXml((XmlElement)xmlDoc.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#")[0]);

                // CurrentKey changes only on a valid signature. A bad signature returns false and
                // keeps the previous key.
                if (signedXml.CheckSignature(rk))
                {
                    CurrentKey = ApplicationKey.FromXML(xmlDoc);
                    return true;
                }
                else
                    return false;
            }
            catch { return false; }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Any failure (missing subkey, missing value, undecodable text) returns the fixed fallback
        /// date set at the top. The subkey path comes from a decoded format string filled with the
        /// encoded application name, and that encoded name is also the value name.
        /// </summary>
        private DateTime GetTrialStartDate()
        {
            var _dt = new DateTime(2000, 1, 1);
            try
            {
                var tt = ApplicationLicense.DecodeString(@"g4ED+LGAirbdrXtb785hjRHlbfgUp/a8Wu5XE/a51FBcC5Fv7NblGoAl5mVBlYuDh0WBpzreYMhH+ny5ILtt0A==");
                    
                var strh = string.Format(tt, EncodeString(CurrentKey.ApplicationName));
                RegistryKey kk = Registry.LocalMachine.OpenSubKey(strh);
                _dt = ApplicationKey.UnPrepareDate(ApplicationLicense.DecodeString(kk.GetValue(EncodeString(CurrentKey.ApplicationName)).ToString()));
            }
            catch
            { 
            }
            return _dt;
        }


        public static void SetTrialStartDate(DateTime dt, string ApplicationName) 
        {
            var _dt = new DateTime(2000, 1, 1);
            var tt =  ApplicationLicense.DecodeString(@"g4ED+LGAirbdrXtb785hjRHlbfgUp/a8Wu5XE/a51FBcC5Fv7NblGoAl5mVBlYuDh0WBpzreYMhH+ny5ILtt0A==");
            // Builds the same subkey path and value name as GetTrialStartDate. Exceptions here
            // propagate to the caller.
            var strh = string.Format(tt, EncodeString(ApplicationName));
            RegistryKey kk = Registry.LocalMachine.OpenSubKey(strh);

            kk.SetValue(EncodeString(ApplicationName), ApplicationKey.PrepareDate(dt));
        
        }


        /// <summary>
        /// Returns the earlier of the trial end and ValidTo, or null when neither is set. For
        /// example, a TrialPeriod of "30" gives trial start plus 30 days, unless ValidTo falls
        /// earlier. A non-numeric TrialPeriod makes Int32.Parse throw.
        /// </summary>
        public DateTime? GetExpireDate()
        {
            DateTime? dt = null;
            if (!String.IsNullOrEmpty(CurrentKey.TrialPeriod))
            {
                DateTime _dt = GetTrialStartDate();
                dt = _dt.AddDays(Int32.Parse(CurrentKey.TrialPeriod));
            }
            if (!String.IsNullOrEmpty(CurrentKey.ValidTo))
            {
                if (!dt.HasValue || dt.Value > ( ApplicationKey.UnPrepareDate(CurrentKey.ValidTo) ))
                    dt = ApplicationKey.UnPrepareDate(CurrentKey.ValidTo);
            }

            return dt;
        }

        public static string EncodeString(string strToEncode)
        {
            try
            {
                using (RijndaelManaged cryptoProvider = new RijndaelManaged())
                {
                    MemoryStream ms = new MemoryStream();
                    cryptoProvider.KeySize = 256;
                    cryptoProvider.BlockSize = 256;
                    cryptoProvider.Mode = CipherMode.ECB;
                    // The key is fixed and ECB is used, so the same input always encodes to the
                    // same Base64 text. That is what lets registry names be rebuilt on each call.
                    Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(Convert.ToBase64String(salt), salt);
                    byte[] key = pdb.GetBytes(cryptoProvider.KeySize >> 3);
                    using (CryptoStream cs = new CryptoStream(ms, cryptoProvider.CreateEncryptor(key, salt), CryptoStreamMode.Write))
                    {
                        using (StreamWriter swCrypto = new StreamWriter(cs))
                        {
                            swCrypto.Write(strToEncode);
                            swCrypto.Flush();
                            // Closing the CryptoStream writes the final padded block into ms.
                            // ToArray still works after the MemoryStream is closed.
                            cs.Close();
                            swCrypto.Close();
                            ms.Close();
                        }
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
            catch
            {
                return null;
            }
        }

        public static string DecodeString(string strToDecode)
        {
            try
            {
                RijndaelManaged cryptoProvider = new RijndaelManaged();
                // Bad Base64, wrong padding or any other decryption error ends in the catch and
                // returns null.
                MemoryStream ms = new MemoryStream(Convert.FromBase64String(strToDecode));
                cryptoProvider.KeySize = 256;
                cryptoProvider.BlockSize = 256;
                cryptoProvider.Mode = CipherMode.ECB;
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(Convert.ToBase64String(salt), salt);
                byte[] key = pdb.GetBytes(cryptoProvider.KeySize >> 3);
                StreamReader srCrypto = new StreamReader(new CryptoStream(ms, cryptoProvider.CreateDecryptor(key, salt), CryptoStreamMode.Read));
                string _rr = srCrypto.ReadToEnd();
                srCrypto.Close();
                ms.Close();
                return _rr;
            }
            catch
            {
                return null;
            }
        }


        public ApplicationLicense.enumVerifyResult Verify()
        {
            return Verify(null);
        }


        public ApplicationLicense.enumVerifyResult Verify(DateTime? ThisApplicationReleaseDate, System.Data.SqlClient.SqlConnection cn)
        {
            return Verify(ThisApplicationReleaseDate);
        }

        /// <summary>
        /// Only the first failing check is reported. An unparseable ValidTo becomes
        /// DateTime.MinValue, which is before now, so it returns KeyExpired. An unparseable
        /// ValidFrom also becomes MinValue and passes. A ValidFrom in the future also reports
        /// KeyExpired.
        /// </summary>
        public ApplicationLicense.enumVerifyResult Verify(DateTime? ThisApplicationReleaseDate)
        {
            if (null == CurrentKey)
                throw new Exception("Activation key is not loaded");

            // String.Compare is culture-sensitive and case-sensitive, so the stored ComputerID
            // must match GetComputerID's text exactly.
            if (!String.IsNullOrEmpty(CurrentKey.ComputerID) && String.Compare(CurrentKey.ComputerID, HardwareInfo.GetComputerID()) != 0)   
                return enumVerifyResult.InvalidComputerID;
            if (!String.IsNullOrEmpty(CurrentKey.ValidFrom) && ApplicationKey.UnPrepareDate(CurrentKey.ValidFrom) > DateTime.Now)   
                return enumVerifyResult.KeyExpired;
            if (!String.IsNullOrEmpty(CurrentKey.ValidTo) && ApplicationKey.UnPrepareDate(CurrentKey.ValidTo) < DateTime.Now) 
                return enumVerifyResult.KeyExpired;

            if (CurrentKey.TrialPeriod != null && CurrentKey.TrialPeriod.Length > 0)
            {
                DateTime _verifydate = GetTrialStartDate();
                if (_verifydate.AddDays(Convert.ToInt32(CurrentKey.TrialPeriod)) < DateTime.Now)
                    return enumVerifyResult.TrialExpired;
            }

            // The subscription is checked only when a release date is passed. The parameterless
            // Verify passes null, so it never returns SubscriptionExpired.
            if (ThisApplicationReleaseDate.HasValue && !String.IsNullOrEmpty(CurrentKey.SubscriptionTo) && ThisApplicationReleaseDate.Value > ApplicationKey.UnPrepareDate(CurrentKey.SubscriptionTo))
                return ApplicationLicense.enumVerifyResult.SubscriptionExpired;

            return enumVerifyResult.OK;
        }
    }
}
