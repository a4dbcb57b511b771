/*
 * Compares NetWork's host name, MAC and IPv4 answers, and the ClientInfo values built from them,
 * with what .NET reports for this machine's interfaces that are up and not loopback. The test
 * passes when the library's choice matches any one of those interfaces.
 */
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Selnotec.Validate;
using Xunit;

namespace Security.Tests
{
    public class NetWorkTests
    {
        /// <summary>This machine's name, IPv4 address and MAC address.</summary>
        [Fact]
        public void HostNameIPv4AndMacOfThisMachine()
        {
            NetworkInterface[] up = NetworkInterface.GetAllNetworkInterfaces()
                .Where(ni => ni.NetworkInterfaceType != NetworkInterfaceType.Loopback && ni.OperationalStatus == OperationalStatus.Up)
                .ToArray();
            // Formats each interface's MAC as upper-case two-digit hex bytes joined by colons, the
            // form NetWork.GetMacAddress is expected to return.
            string[] macs = up.Select(ni => string.Join(":", ni.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")))).ToArray();

            Assert.Equal(System.Environment.MachineName, NetWork.GetHostName());
            Assert.Contains(NetWork.GetMacAddress(), macs);
            Assert.Equal(NetWork.GetMacAddress(), ClientInfo.Mac);
            // Any IPv4 unicast address on an up interface is accepted.
            Assert.Contains(NetWork.GetIPAddress(), up.SelectMany(ni => ni.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork).Select(a => a.Address.ToString()));
            Assert.Equal(NetWork.GetIPAddress(), ClientInfo.IP);
            Assert.Equal(NetWork.GetHostName(), ClientInfo.HostName);
        }
    }
}
