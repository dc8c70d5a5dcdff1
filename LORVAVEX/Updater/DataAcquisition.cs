/*
 * Builds a query string describing the machine, made of Specs[KEY]=value pairs joined with '&'. It
 * reads the OS version, physical memory, processors and the first IP-enabled adapter through WMI,
 * two office application versions from registry ProgIDs, the current user's built-in Windows
 * roles, the product version, a fixed build tag and a .NET Framework registry entry from
 * GetFrameworkVersion. Most values are escaped with Uri.EscapeDataString. Keys ending in [] repeat
 * once per processor so that they form arrays, and a missing RAM result or a missing registry key
 * becomes N/A.
 */
using System;
using System.Linq;
using System.Management;
using System.Text;
using System.Security.AccessControl;
using Microsoft.Win32;
using System.Security.Principal;
using System.Threading;

namespace LORVAVEX.Updater
{
    public static class DataAcquisition
    {
        [System.ComponentModel.Localizable(false)]
        public static string GetSystemSpecs()
        {
            StringBuilder Specs = new StringBuilder();
            // Only this first pair lacks a leading '&', so it must stay first.
            Specs.Append("Specs[OS]=" + Uri.EscapeDataString(Environment.OSVersion.ToString()));

            ManagementObjectSearcher RamQuery = new ManagementObjectSearcher("Select TotalPhysicalMemory From Win32_ComputerSystem");
            ManagementObjectCollection RamQueryResult = RamQuery.Get();
            var enumerator = RamQueryResult.GetEnumerator();
            // A WMI query with no rows gives N/A; otherwise the value is a byte count, for example
            // 8589934592 for 8 GiB.
            Specs.Append("&Specs[RAM]=" + Uri.EscapeDataString(enumerator.MoveNext() ? enumerator.Current["TotalPhysicalMemory"].ToString() : "N/A"));

            ManagementObjectSearcher CPUQuery = new ManagementObjectSearcher("Select * From Win32_Processor");
            using (ManagementObjectCollection CPUQueryResult = CPUQuery.Get())
            {
                // Each processor adds one group of four keys; two sockets yield
                // Specs[CPUNAME][]=…&Specs[CPUNAME][]=… and so on.
                foreach (var cpu in CPUQueryResult)
                {
                    Specs.Append("&Specs[CPUNAME][]=" + Uri.EscapeDataString(cpu["Name"].ToString()));
                    Specs.Append("&Specs[CPUCLOCK][]=" + Uri.EscapeDataString(cpu["CurrentClockSpeed"].ToString()));
                    Specs.Append("&Specs[CPUCORECOUNT][]=" + Uri.EscapeDataString(cpu["NumberOfCores"].ToString()));
                    Specs.Append("&Specs[CPUCOUNT][]=" + Uri.EscapeDataString(cpu["NumberOfLogicalProcessors"].ToString()));
                    cpu.Dispose();
                }
            }

            var NetAdapterQuery = new ManagementObjectSearcher("Select * From Win32_NetworkAdapterConfiguration");
            using (var NetAdapterQueryResult = NetAdapterQuery.Get())
            {
                foreach (var adapter in NetAdapterQueryResult)
                {
                    // The loop stops at the first enabled adapter, so at most one MAC pair is
                    // written; with none, no MAC key appears.
                    if ((bool)adapter["IPEnabled"])
                    {
                        Specs.Append("&Specs[MAC]=" + Uri.EscapeDataString(adapter["MacAddress"].ToString()));
                        break;
                    }
                    adapter.Dispose();
                }
            }

            // OpenSubKey returns null when the ProgID is not registered, giving N/A;
            // GetValue(null) reads the key's default value.
            var KeyWordVersion = Registry.ClassesRoot.OpenSubKey("Word.Application\\CurVer");
            var WordVersion = (KeyWordVersion != null) ? KeyWordVersion.GetValue(null).ToString() : "N/A";

            Specs.Append("&Specs[WORDVER]=" + Uri.EscapeDataString(WordVersion));

            var KeyExcelVersion = Registry.ClassesRoot.OpenSubKey("Excel.Application\\CurVer");
            var ExcelVersion = (KeyExcelVersion != null) ? KeyExcelVersion.GetValue(null).ToString() : "N/A";

            Specs.Append("&Specs[EXCELVER]=" + Uri.EscapeDataString(ExcelVersion));


            // Without this policy, Thread.CurrentPrincipal is an unauthenticated generic
            // principal, the cast below yields null and all role keys are omitted.
            AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
            var Identity = Thread.CurrentPrincipal as WindowsPrincipal;

            if (Identity != null)
            {
                // Each bool prints as True or False.
                Specs.Append("&Specs[ISADMIN]=" + Uri.EscapeDataString(Identity.IsInRole(WindowsBuiltInRole.Administrator).ToString())); //Administrator
                Specs.Append("&Specs[ISPOWERUSER]=" + Uri.EscapeDataString(Identity.IsInRole(WindowsBuiltInRole.PowerUser).ToString())); //Račun z nadrejeno privilegiziranimi posebnimi pravicami
                Specs.Append("&Specs[ISGUEST]=" + Uri.EscapeDataString(Identity.IsInRole(WindowsBuiltInRole.Guest).ToString())); //Gost
                Specs.Append("&Specs[ISSYSTEMOPERATOR]=" + Uri.EscapeDataString(Identity.IsInRole(WindowsBuiltInRole.SystemOperator).ToString())); //Operator sistema
                Specs.Append("&Specs[ISACCOUNTOPERATOR]=" + Uri.EscapeDataString(Identity.IsInRole(WindowsBuiltInRole.AccountOperator).ToString())); //Operator računa
            }

            Specs.Append("&Specs[KEWDVER]=" + LORVAVEX.App.ProductVersion);
            Specs.Append("&Specs[BUILD]=RELEASE");
            // The FRAMEWORK key is left open, so the next append becomes its value.
            Specs.Append("&Specs[FRAMEWORK]=");

            Specs.Append(GetFrameworkVersion());

            return Specs.ToString();
        }

        [System.ComponentModel.Localizable(false)]
        public static string GetFrameworkVersion()
        {
            var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP");

            if (key == null) return "unknown";
            
            var versions = key.GetSubKeyNames();
            // The last name in the array returned by GetSubKeyNames is taken as the version.
            var latestVersion = versions[versions.Length - 1];

            using (var subKey = key.OpenSubKey(versions[versions.Length - 1]))
            {
                // A missing SP value defaults to "", so v4.0 gives "v4.0 " with a trailing space,
                // while SP 1 under v3.5 gives "v3.5 1".
                if (subKey != null) return latestVersion + " " + subKey.GetValue("SP", "").ToString();
            }

            // Reached only when the chosen subkey cannot be opened.
            return latestVersion;
        }
    }
}
