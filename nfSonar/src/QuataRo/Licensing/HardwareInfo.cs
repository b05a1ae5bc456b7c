/*
 * Reads hardware identifiers through WMI queries. GetComputerID, which Verify compares against a
 * key's ComputerID, uses only the ProcessorId of the first Win32_Processor instance. The volume
 * serial, MAC address and disk serial helpers each return a value from the first instance that
 * fits their query.
 */
using System.Collections;
using System.Net.NetworkInformation;
using System.Management;

namespace QuataRo.Licensing
{
    class HardwareInfo
    {
        public HardwareInfo()
        {
        }

        public static string GetComputerID()
        {

            return GetCPUID();
        }

       
        /// <summary>
        /// 获取硬盘卷标号
        /// </summary>
        /// <returns></returns>
        public static string GetVolumeSerial(string strDriveLetter = "C")
        {
            // Builds a WMI object path such as win32_logicaldisk.deviceid="C:" from the letter;
            // Get fetches its properties before they are read.
            ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + strDriveLetter + ":\"");
            disk.Get();
            return disk["VolumeSerialNumber"].ToString();
        }

        /// <summary>
        /// 获取网卡硬件地址 
        /// </summary>
        /// <returns></returns>
        public static string GetMACAddress()
        {
            var mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            var moc = mc.GetInstances();
            string macAddress = null;
            foreach (var mo in moc)
            {
                // Only adapters with IP enabled count. The first one wins, and "" is returned when
                // there are none.
                if (((bool)mo["IPEnabled"]) == true)
                {
                    macAddress = mo["MacAddress"].ToString();
                    mo.Dispose();
                    return macAddress;
                }
                mo.Dispose();
            }
            return "";
        }


        public static string getHDDID()

        {

            string serial = null;

            ArrayList hddList = new ArrayList();
            var searcher = new ManagementObjectSearcher(
              "SELECT * FROM Win32_DiskDrive");
            foreach (ManagementObject result in searcher.Get())
            {
                string model = result["Model"].ToString();
                string intType = result["InterfaceType"].ToString();
                hddList.Add(result["Model"].ToString());
                break;
            }

            var searchObject = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");

            foreach (ManagementObject result in searchObject.Get())
            {
                // Only the first physical media entry decides. If its serial is null, the C:
                // volume serial is used instead. With no entries at all, null is returned.
                if (result["SerialNumber"] != null)
                {
                    serial = result["SerialNumber"].ToString();
                    break;
                }
                else
                {
                    serial =  GetVolumeSerial();
                    break;
                }
            }
            
            return serial;

        }



        /// <summary>
        /// 获取CPU序列号
        /// </summary>
        /// <returns></returns>
        public static string GetCPUID()
        {
            var mc = new ManagementClass("Win32_Processor");
            var moc = mc.GetInstances();
            foreach (var mo in moc)
            {
                // Returns the first processor's id, or "" when WMI lists no processors. A null
                // ProcessorId would throw here.
                string str = mo.Properties["ProcessorId"].Value.ToString();
                mo.Dispose();
                return str;
            }
            return "";
        }

    }
}
