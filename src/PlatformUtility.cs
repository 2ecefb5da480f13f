using System;
using System.Net.NetworkInformation;

/// <summary>
/// Device identity: the first network card's address, and fresh GUIDs for operation ids.
/// </summary>
public static class PlatformUtility
{
    /// <summary>
    /// The address of the first card that has one; a GUID when the device has none.
    /// </summary>
    public static string GetMacAddress()
    {
        foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
        {
            string mac = nic.GetPhysicalAddress().ToString();
            if (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback && mac.Trim('0').Length > 0)
            {
                return mac;
            }
        }
        return GenerateGUID();
    }

    public static string GenerateGUID()
    {
        return Guid.NewGuid().ToString("N");
    }
}
