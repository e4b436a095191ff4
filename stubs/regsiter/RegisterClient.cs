// Stand-in for the vendor's licence client (namespace regsiter). It stands for a licence server
// that cannot be had here, so it always refuses: no key, setting, date or class makes it accept.
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace regsiter
{
    /// <summary>
    /// 授权客户端的替身：授权服务器不可用，一律拒绝。
    /// </summary>
    public class RegisterClient
    {
        private const string Refusal = "授权验证失败：授权服务器不可用（替身，始终拒绝）。";

        public RegisterClient(string product)
        {
        }

        public bool CheckKeyOnline(ref string message)
        {
            message = Refusal;
            return false;
        }

        /// <summary>
        /// 授权状态：1 未注册（从不回答 3 已注册）
        /// </summary>
        public int CheckState(ref string message)
        {
            message = "未注册";
            return 1;
        }

        public bool RegisterServer(string mac, string ip, string custname, string webserverip, string contacts, string qq, string tel, string email, ref string message)
        {
            message = Refusal;
            return false;
        }
    }

    public class ClientFunction
    {
        /// <summary>
        /// 返回 "ip|mac"：第一个工作中的非回环网卡
        /// </summary>
        public string GetMAC()
        {
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }
                UnicastIPAddressInformation ip = nic.GetIPProperties().UnicastAddresses
                    .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
                if (ip != null)
                {
                    return ip.Address + "|" + nic.GetPhysicalAddress();
                }
            }
            return string.Empty;
        }
    }
}
