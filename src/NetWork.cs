/*
 * Looks up facts about the local machine's network identity: the host name, one IPv4-style address
 * from DNS, and a MAC address read through WMI. Each method is static and independent, so they can
 * be called in any order. The MAC lookup is Windows-only because it queries the
 * Win32_NetworkAdapterConfiguration class.
 */
using System;
using System.Management;
using System.Net;

namespace Selnotec.Validate
{
    /// <summary>
    /// 获取计算器网络特性
    /// </summary>
    public class NetWork
    {
        /// <summary>
        /// 计算机名
        /// </summary>
        /// <returns></returns>
        public static string GetHostName()
        {
            return System.Net.Dns.GetHostName();
        }

        /// <summary>
        /// 取得ipv4的地址
        /// </summary>
        /// <returns></returns>
        public static string GetIPAddress()
        {
            // The host's own name is resolved through DNS, so the result reflects the addresses
            // DNS reports for this machine.
            IPAddress[] addlist = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
            string ipv4 = string.Empty;
            foreach (IPAddress address in addlist)
            {
                string s = address.ToString();
                // Addresses containing a colon are treated as IPv6 and skipped. Because the loop
                // does not break, the last matching address wins, and an empty string is returned
                // when none match.
                if (s.IndexOf(":") < 0 && s.Length <= 20)
                {
                    ipv4 = s;
                }
            }
            return ipv4;
        }

        /// <summary>
        /// 获取Mac地址（windows平台）
        /// </summary>
        /// <returns></returns>
        public static string GetMacAddress()
        {
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            string macAddress = "unknown";
            try
            {
                // Both the collection and its enumerator are disposed when the block exits, while
                // the ManagementClass is disposed in the finally block.
                using (ManagementObjectCollection moc = mc.GetInstances())
                using (ManagementObjectCollection.ManagementObjectEnumerator ee = moc.GetEnumerator())
                {
                    while (ee.MoveNext())
                    {
                        ManagementObject mo = (ManagementObject)ee.Current;
                        // Only the first adapter whose IPEnabled flag is true is used, so the
                        // result depends on enumeration order.
                        if ((bool)mo["IPEnabled"])
                        {
                            macAddress = mo.Properties["MACAddress"].Value.ToString();
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                mc.Dispose();
            }

            return macAddress;
        }
    }
}
