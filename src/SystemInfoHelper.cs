// SystemInfoHelper: device facts the platform SDK report asks for. The MAC address is that of the
// first running network interface with a hardware address, as "AA:BB:CC:DD:EE:FF" (empty if none).
using System.Net.NetworkInformation;

public class SystemInfoHelper : Singleton<SystemInfoHelper>
{
    private SystemInfoHelper()
    {
    }

    public string GetMacAddress()
    {
        try
        {
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }
                byte[] bytes = nic.GetPhysicalAddress().GetAddressBytes();
                if (bytes.Length == 0)
                {
                    continue;
                }
                string[] parts = new string[bytes.Length];
                for (int i = 0; i < bytes.Length; i++)
                {
                    parts[i] = bytes[i].ToString("X2");
                }
                return string.Join(":", parts);
            }
        }
        catch (NetworkInformationException e)
        {
            UnityEngine.Debug.LogWarning("no network interface info : " + e.Message);
        }
        return string.Empty;
    }
}
