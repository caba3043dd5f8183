using System;
using System.Collections.Generic;
using System.Management;
using System.Net.NetworkInformation;
using TeachDesktop.Core.Runtime;

namespace TeachDesktop
{
    /// <summary>
    /// Collects this machine's hardware identity components and turns them into its device ID.
    /// </summary>
    public sealed class DeviceIdProvider
    {
        /// <summary>
        /// Null until a call completes. If BuildDeviceId throws, nothing is cached and the next
        /// call tries again.
        /// </summary>
        private string deviceId;

        /// <summary>
        /// There is no lock, so two simultaneous first calls may both query the hardware.
        /// </summary>
        public string GetDeviceId()
        {
            // The hardware does not change while the program runs, so it is queried once.
            if (deviceId != null)
            {
                return deviceId;
            }

            // Several WMI rows or network cards give several entries of one kind. Per its tests,
            // BuildDeviceId ignores order and repeats.
            var components = new List<KeyValuePair<string, string>>();
            AddWmiValues(components, "SmBiosUuid", "Win32_ComputerSystemProduct", "UUID");
            AddWmiValues(components, "CpuId", "Win32_Processor", "ProcessorId");
            AddWmiValues(components, "BaseBoardSerial", "Win32_BaseBoard", "SerialNumber");
            AddWmiValues(components, "DiskSerial", "Win32_DiskDrive", "SerialNumber");
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Every non-loopback card is added. Values the policy rejects normalize to empty
                // and do not count.
                if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    components.Add(new KeyValuePair<string, string>("MacAddress", networkInterface.GetPhysicalAddress().ToString()));
                }
            }

            deviceId = HardwareDeviceIdentityPolicy.BuildDeviceId(components);
            return deviceId;
        }

        /// <summary>
        /// A component whose WMI query fails is left out.
        /// </summary>
        private static void AddWmiValues(List<KeyValuePair<string, string>> components, string kind, string wmiClass, string property)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass))
                {
                    foreach (var item in searcher.Get())
                    {
                        // A null property value is added as null and left for the policy to
                        // reject.
                        components.Add(new KeyValuePair<string, string>(kind, item[property]?.ToString()));
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("Reading " + wmiClass + "." + property + " failed.", ex);
            }
        }
    }
}
