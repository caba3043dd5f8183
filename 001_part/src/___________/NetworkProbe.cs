using System.Linq;
using System.Net.NetworkInformation;

namespace 破解会导致电脑无限重启
{
    public sealed class NetworkProbe
    {
        /// <summary>
        /// True when a network interface other than loopback is up; the result names it.
        /// </summary>
        public bool ahz(out string result)
        {
            var up = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(x => x.OperationalStatus == OperationalStatus.Up && x.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            result = up?.Name ?? string.Empty;
            return up != null;
        }
    }
}
