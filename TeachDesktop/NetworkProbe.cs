using System.Linq;
using System.Net.NetworkInformation;

namespace TeachDesktop
{
    public sealed class NetworkProbe
    {
        /// <summary>
        /// True when a network interface other than loopback is up; the result names it.
        /// </summary>
        public bool IsNetworkAvailable(out string result)
        {
            var up = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(x => x.OperationalStatus == OperationalStatus.Up && x.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            result = up?.Name ?? string.Empty;
            return up != null;
        }
    }
}
