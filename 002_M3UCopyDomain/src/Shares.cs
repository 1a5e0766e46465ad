using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Windows;
using log4net;
using System.IO;

namespace M3U_Copy.Domain
{
	public class Shares : SharesBase
	{
		
		/// <summary>
		/// Enumerates this machine's shares through WMI and rebuilds both dictionaries, keyed by
		/// share name and mapped to local path.
		/// </summary>
		public override void Load()
		{
			diskShares = new Dictionary<string, string>();
			adminDiskShares = new Dictionary<string, string>();
			// Vista and later versions of Windows run as a user with limited admin privileges.
			// Without admin privileges, Windows only returns user created shares
			// (not admin$, ipc$, print$, etc)
			string objPath = string.Format(@"\\{0}\root\cimv2", Environment.MachineName);
			string qry = "select Name, Path, Type from win32_share";
			using (ManagementObjectSearcher mos = new ManagementObjectSearcher(objPath, qry))
			using (ManagementObjectCollection moc = mos.Get())
			foreach (ManagementObject mo in moc)
			{
				// Type 0 is a plain disk share and 0x80000000 an administrative disk share; all
				// other types are ignored. A duplicate name would throw in Add.
				if (mo["Type"].ToString() == "0") // normal
				{
					diskShares.Add(mo["Name"].ToString(), mo["Path"].ToString());
				} else if (
				  uint.Parse(mo["Type"].ToString()) == 0x80000000) // admin
				{
					adminDiskShares.Add(mo["Name"].ToString(), mo["Path"].ToString());
				}
				mo.Dispose();
			}
		}
	}
}
