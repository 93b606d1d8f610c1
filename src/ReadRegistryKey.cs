using System;
using System.Data;
using System.Linq;
using System.Management;
using Microsoft.Win32;

public class ReadRegistryKey
{
    private ReadRegistryKey()
    {
    }
    public static string CDKeyConnection()
    {
        // ReadReg's path is joined directly to the file name, so it must end with a separator.
        return "Data Source=" + ReadReg() + "Sh1Config.dat; Password=PASSWORD_PLACEHOLDER";
    }
    public static string ReadReg()
    {
        RegistryKey softwareKey = null;
        // On a 64-bit processor the 32-bit registry view under Wow6432Node is read. Any result
        // other than "32" or "64" leaves softwareKey null, and the next OpenSubKey call throws.
        if (Detect32or64() == "32")
        {
            softwareKey = Registry.LocalMachine.OpenSubKey("SOFTWARE", false);
        }
        else if (Detect32or64() == "64")
        {
            softwareKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node", false);
        }
        RegistryKey appKey = softwareKey.OpenSubKey("BradeFen", false);
        return (string)appKey.GetValue("AppPath");
    }
    /// <summary>
    /// Returns the AddressWidth of the last processor that WMI reports, or "" on any error.
    /// </summary>
    private static string Detect32or64()
    {
        try
        {
            string addressWidth = string.Empty;
            ConnectionOptions mConnOption = new ConnectionOptions();
            ManagementScope mMs = new ManagementScope("\\\\localhost", mConnOption);
            ObjectQuery mQuery = new ObjectQuery("select AddressWidth from Win32_Processor");
            ManagementObjectSearcher mSearcher = new ManagementObjectSearcher(mMs, mQuery);
            foreach (ManagementObject mObject in mSearcher.Get())
            {
                addressWidth = mObject["AddressWidth"].ToString();
            }
            return addressWidth;
        }
        catch (Exception e)
        {
            Console.WriteLine(e.ToString());
            return string.Empty;
        }
    }
}
