/*
 * Gathers a hardware and system profile of the local Windows machine through WMI queries and
 * exposes it as serializable properties. RetrieveComputerInfo fills the six properties by calling
 * one collector per area. Each collector catches its own exceptions, so a failure in one area
 * leaves a default or partly filled object, or an empty list, without stopping the others. The
 * collectors share helpers that fetch the first instance of a WMI class and read a property as a
 * string or int, falling back to a default when the object or property is missing. ToString turns
 * the populated object into JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;

namespace UserTrackService
{
    [Serializable]
    public class ComputerInfo
    {
        /// <summary>
        /// Win32 connectivity check from sensapi.dll; the out value carries connection-type flags.
        /// </summary>
        [DllImport("sensapi.dll")]
        private static extern bool IsNetworkAlive(out int connectionDescription);

        /// <summary>
        /// All six properties are null until RetrieveComputerInfo runs.
        /// </summary>
        public CPUInfo CPU { get; set; }
        public List<NetworkCardInfo> NetworkCards { get; set; }
        public List<SoundCardInfo> SoundkCard { get; set; }
        public List<VideoAdaptorInfo> VideoAdaptor { get; set; }
        public HardDiskInfo HardDisk { get; set; }
        public SystemInfomation SystemInfo { get; set; }

        /// <summary>
        /// The collectors do not depend on each other, so their order does not matter. Calling this
        /// again replaces every property with fresh objects.
        /// </summary>
        public void RetrieveComputerInfo()
        {
            //1、GetCPUInfo
            CPU = GetCPUInfo();
            //2、GetNetworkCardInfo
            NetworkCards = GetNetworkCardInfo();
            //3、GetSoundCardInfo
            SoundkCard = GetSoundCardInfo();
            //4、GetVideoAdaptorInfo
            VideoAdaptor = GetVideoAdaptorInfo();
            //5、GetHardDiskInfo
            HardDisk = this.HardDiskInfo();
            //6、GetSystemInfo
            SystemInfo = GetSystemInfo();
        }

        /// <summary>
        /// Serializes the public properties with Newtonsoft.Json. Call RetrieveComputerInfo first,
        /// or the properties serialize as null.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        private SystemInfomation GetSystemInfo()
        {
            var info = new SystemInfomation();
            try
            {
                //1、 “Win32_ComputerSystem”获取系统的基本信息
                var managementInfo = GetManagementObject("Win32_ComputerSystem");
                // The fallback argument managementInfo.ToString() is evaluated before the call.
                // When no Win32_ComputerSystem instance exists, this line throws, the catch ends
                // the method, and every later field stays null.
                info.Name = GetManagementInfo(managementInfo, "Name", managementInfo.ToString());
                info.Domain = GetManagementInfo(managementInfo, "Domain");
                info.PhysicalMem = GetManagementInfo(managementInfo, "TotalPhysicalMemory");
                info.LogonUser = GetManagementInfo(managementInfo, "UserName");
                //2、 “Win32_ComputerSystemProduct”获取系统的基本信息
                var managementAnother = GetManagementObject("Win32_ComputerSystemProduct");
                info.HardwareModel = GetManagementInfo(managementAnother, "Version");
                info.Vendor = GetManagementInfo(managementAnother, "Vendor");
                //3、硬件内存
                info.MemCapacity = GetManagementInfo("Win32_PhysicalMemory", "Capacity");
                info.OS = "WIN";
                info.OS = Environment.OSVersion.VersionString;
            }
            catch (Exception)
            {
            }
            return info;
        }

        /// <summary>
        /// Describes only the first Win32_DiskDrive instance. Partitions becomes -1 when the
        /// property is missing or not an integer.
        /// </summary>
        private HardDiskInfo HardDiskInfo()
        {
            var info = new HardDiskInfo();
            try
            {
                var managementInfo = GetManagementObject("Win32_DiskDrive");
                info.Partitions = GetManagementInfoInt(managementInfo, "Partitions");
                info.SN = GetManagementInfo(managementInfo, "SerialNumber");
                // An empty or missing drive serial falls back to the first Win32_PhysicalMedia
                // serial.
                if(string.IsNullOrEmpty(info.SN))
                {
                    info.SN = GetLogicalHardDiskSN();
                }
                info.Size = GetManagementInfo(managementInfo, "Size");
            }
            catch (Exception)
            { 
            }
            return info;
        }

        /// <summary>
        /// Returns the trimmed SerialNumber of the first Win32_PhysicalMedia instance. It returns
        /// "" when there is no instance or when reading throws, for example because the value is
        /// null.
        /// </summary>
        private string GetLogicalHardDiskSN()
        {
            string diskName = "";
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    diskName = queryObj["serialnumber"].ToString().Trim();
                    break;
                }
            }
            catch (Exception) { }
            return diskName;
        }

        /// <summary>
        /// Adds one entry per Win32_VideoController instance. An exception mid-loop keeps the
        /// entries already added.
        /// </summary>
        private List<VideoAdaptorInfo> GetVideoAdaptorInfo()
        {
            var list = new List<VideoAdaptorInfo>();
            try
            {
                ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");
                var moc = mos.Get();
                foreach (ManagementObject mo in moc)
                {
                    var info = new VideoAdaptorInfo();
                    info.Color = GetManagementInfo(mo, "CurrentNumberOfColors");
                    info.Name = GetManagementInfo(mo, "Name", mo.ToString());
                    // Joins the two resolutions with 'x', so 1920 and 1080 give "1920x1080"; when
                    // both values are missing the result is just "x".
                    info.Resolution = GetManagementInfo(mo, "CurrentHorizontalResolution") + 'x' + GetManagementInfo(mo, "CurrentVerticalResolution");
                    info.Stat = GetManagementInfo(mo, "Status");
                    info.VP = GetManagementInfo(mo, "VideoProcessor");
                    list.Add(info);
                }
            }
            catch (Exception) { }
            return list;
        }

        private List<SoundCardInfo> GetSoundCardInfo()
        {
            var list = new List<SoundCardInfo>();
            try
            {
                ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_SoundDevice");
                var moc = mos.Get();
                foreach (ManagementObject mo in moc)
                {
                    var info = new SoundCardInfo();
                    info.Name = GetManagementInfo(mo, "Name", mo.ToString());
                    info.Stat = GetManagementInfo(mo, "Status");
                    list.Add(info);
                }
            }
            catch (Exception) { }
            return list;
        }

        /// <summary>
        /// Only adapters with IPEnabled = 1 are listed, so disabled or unconfigured adapters do not
        /// appear.
        /// </summary>
        private List<NetworkCardInfo> GetNetworkCardInfo()
        {
            var list = new List<NetworkCardInfo>();
            try
            {
                ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = 1");
                var moc = mos.Get();
                foreach (ManagementObject mo in moc)
                {
                    var info = new NetworkCardInfo();
                    info.IP = GetIpAddress(mo);
                    info.Mac = GetManagementInfo(mo, "MacAddress");
                    // Status takes Item2 of a machine-wide check repeated for each adapter: the
                    // connection flags, not a per-adapter state.
                    info.Status = IsNetWorkAlive().Item2;
                    list.Add(info);
                }
            }
            catch (Exception)
            { }
            return list;
        }

        /// <summary>
        /// Reads the first Win32_Processor instance, with defaults of 32 for AddressWidth and 1 for
        /// both counts. If no instance exists, mo is null: AW still becomes 32 through the helper's
        /// fallback, then mo.ToString() throws, and the object returns with Name null and the
        /// counts 0.
        /// </summary>
        private CPUInfo GetCPUInfo()
        {
            var info = new CPUInfo();
            try
            {
                ManagementObjectSearcher mos = new ManagementObjectSearcher("select * from Win32_Processor");
                var mo = mos.Get().OfType<ManagementBaseObject>().Select(obj => obj).FirstOrDefault() as ManagementObject;
                info.AW = GetManagementInfoInt(mo, "AddressWidth", 32);
                info.Name = GetManagementInfo(mo, "Name", mo.ToString());
                info.NumOfCore = GetManagementInfoInt(mo, "NumberOfCores", 1);
                info.NumOfProcessor = GetManagementInfoInt(mo, "NumberOfLogicalProcessors", 1);
                info.SN = GetManagementInfo(mo, "ProcessorId");
                // An empty ProcessorId falls back to GetCPUSN.
                if (string.IsNullOrEmpty(info.SN))
                {
                    info.SN = GetCPUSN();
                }
            }
            catch (Exception) { }
            return info;
        }
        /// <summary>
        /// Loops over every processor and keeps the last ProcessorId seen. A null value throws
        /// here, and the try in GetCPUInfo catches it.
        /// </summary>
        private string GetCPUSN()
        {
            ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
            string strCPUID = string.Empty;
            foreach (ManagementObject mo in mos.Get())
            {
                strCPUID = mo["ProcessorId"].ToString();
            }
            return strCPUID;
        }

        /// <summary>
        /// Returns the first instance of the named WMI class, or null when the query returns none.
        /// The class name is concatenated into the WQL text as given.
        /// </summary>
        private ManagementObject GetManagementObject(string key)
        {
            ManagementObjectSearcher mos = new ManagementObjectSearcher("select * from " + key);
            var mo = mos.Get().OfType<ManagementBaseObject>().Select(obj => obj).FirstOrDefault();
            return mo as ManagementObject;
        }
        private string GetManagementInfo(string section, string key)
        {
            var mo = GetManagementObject(section);
            return GetManagementInfo(mo, key);
        }
        /// <summary>
        /// Returns defVal on any failure, whether mo is null, the property does not exist or its
        /// value is null, so callers never see an exception from a property read.
        /// </summary>
        private string GetManagementInfo(ManagementObject mo, string key, string defVal = "")
        {
            try
            {
                var objVal = mo[key];
                return objVal.ToString();
            }
            catch (Exception)
            {
                return defVal;
            }
        }
        /// <summary>
        /// Parses the string read: "4" gives 4, while "" or non-numeric text gives defVal, which is
        /// -1 unless overridden.
        /// </summary>
        private int GetManagementInfoInt(ManagementObject mo, string key, int defVal = -1)
        {
            var intVal = GetManagementInfo(mo, key);
            int val;
            if (int.TryParse(intVal, out val))
            {
                return val;
            }
            return defVal;
        }
        /// <summary>
        /// Prefixes each entry of the IPAddress array with its version label and joins them with
        /// tabs, with no trailing tab. It returns "" when the property is missing, null or empty.
        /// </summary>
        private string GetIpAddress(ManagementObject mo)
        {
            try
            {
                string[] ipAddresses = mo["IPAddress"] as string[];
                if (ipAddresses == null || ipAddresses.Length == 0)
                {
                    return string.Empty;
                }
                var strSb = new StringBuilder();
                for (int i = 0, length = ipAddresses.Length; i < length; i++)
                {
                    strSb.Append(GetIpVersion(ipAddresses[i]));
                    if (i != length - 1)
                    {
                        strSb.Append('\t');
                    }
                }
                return strSb.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Classifies by length alone. The longest dotted IPv4 text is 15 characters, so anything
        /// longer is labelled IPV6 and anything of 15 or fewer IPV4.
        /// </summary>
        private string GetIpVersion(string ipAddress)
        {
            if (ipAddress.Length > 15)
            {
                return "IPV6:" + ipAddress;
            }
            else
            {
                return "IPV4:" + ipAddress;
            }
        }
        /// <summary>
        /// 当前系统网络是否已经连接
        /// </summary>
        private static Tuple<bool, int> IsNetWorkAlive()
        {
            int desc = -1;
            bool state = IsNetworkAlive(out desc);
            return new Tuple<bool, int>(state, desc);
        }
    }
    /// <summary>
    /// Processor data from GetCPUInfo. AW is the address width in bits, and SN is the ProcessorId
    /// or its fallback.
    /// </summary>
    [Serializable]
    public class CPUInfo
    {
        public string Name { get; set; }
        public string SN { get; set; }
        public int AW { get; set; }
        public int NumOfCore { get; set; }
        public int NumOfProcessor { get; set; }
    }
    [Serializable]
    public class NetworkCardInfo
    {
        public string IP { get; set; }
        public string Mac { get; set; }
        /// <summary>
        /// Holds Item2 of IsNetWorkAlive, the connection flags, not a boolean state.
        /// </summary>
        public int Status { get; set; }
    }
    [Serializable]
    public class SoundCardInfo
    {
        public string Name { get; set; }
        public string Stat { get; set; }
    }
    [Serializable]
    public class VideoAdaptorInfo
    {
        public string Name { get; set; }
        public string Stat { get; set; }
        public string VP { get; set; }
        public string Resolution { get; set; }
        public string Color { get; set; }
    }
    [Serializable]
    public class HardDiskInfo
    {
        public string SN { get; set; }
        /// <summary>
        /// Size is the WMI byte count kept as text.
        /// </summary>
        public string Size { get; set; }
        public int Partitions { get; set; }
    }
    [Serializable]
    public class SystemInfomation
    {
        public string Name { get; set; }
        public string Vendor { get; set; }
        public string HardwareModel { get; set; }
        public string Domain { get; set; }
        public string LogonUser { get; set; }
        public string MemCapacity { get; set; }
        public string PhysicalMem { get; set; }
        public string OS { get; set; }
    }
}
