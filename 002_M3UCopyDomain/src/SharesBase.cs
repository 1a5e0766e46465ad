/*
 * Translates in both directions between local paths and this machine's UNC share paths, using a
 * table that maps share names to local folders and is filled by a subclass in Load. Ordinary disk
 * shares and administrative shares ending in $ are kept in separate tables, each with its own pair
 * of public wrappers. Reading either table's property calls Load the first time, and the Load
 * overrides shown fill both tables. A UNC path is turned back into a local one only after
 * IsLocalShare confirms that its host names this machine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Management;
using System.Reflection;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.ComponentModel;
using log4net;
using System.IO;

namespace M3U_Copy.Domain
{
	public abstract class SharesBase
	{
		/// <summary>
		/// Keys are share names and values are local folders; both stay null until Load runs.
		/// </summary>
		protected Dictionary<string, string> diskShares;
		protected Dictionary<string, string> adminDiskShares;
		public abstract void Load();
		public Dictionary<string, string> DiskShares
		{
			get
			{
				if(diskShares == null)
				{
					Load();
				}
				return diskShares;
			}
		}
		
				public Dictionary<string, string> AdminDiskShares
		{
			get
			{
				if(adminDiskShares == null)
				{
					Load();
				}
				return adminDiskShares;
			}
		}

		/// <summary>
		///		This method DOES NOT ensure the path exists! It simply returns the UNC version
		/// </summary>
		public string PathToUnc(string fileName)
		{
			return PathToUnc(fileName, DiskShares);
		}
		public string PathToUncAdmin(string fileName)
		{
			return PathToUnc(fileName, AdminDiskShares);
		}

		public bool IsLocalShare(string uncName)
		{
			// The host is the text between the leading \\ and the next separator, so
			// \\MYPC\Music\a.mp3 gives MYPC; the path must have a separator after the host.
			int slashOffset = uncName.IndexOf(Path.DirectorySeparatorChar, 2);
			string uncHost = uncName.Substring(2, slashOffset - 2);
			string hostName = Dns.GetHostName();
			string domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
			string myIpv4 = null;

			// is the host us?
			if (String.Compare(Environment.MachineName, uncHost, true) != 0)
			{
				// not our machine name, check the alternates
				if (String.Compare(hostName, uncHost, true) == 0)
				{
					uncHost = hostName;
				}
				else if (String.Compare(hostName + "." + domainName, uncHost, true) == 0)
				{
					uncHost = hostName + "." + domainName;
				}
				else
				{
					// not any of the shortcuts, test all the IP addresses
					for (int i = 0; i <= Dns.GetHostEntry(hostName).AddressList.Length - 1; i++)
					{
						// IPv6 link-local addresses are skipped, their ToString() can fail on some machines
						if (!Dns.GetHostEntry(hostName).AddressList[i].IsIPv6LinkLocal)
						{
							myIpv4 = Dns.GetHostEntry(hostName).AddressList[i].ToString();

							if (String.Compare(myIpv4, uncHost, true) == 0)
							{
								break;
							}
						}
					}

					// myIpv4 keeps the last address compared, so after the loop it equals the host
					// only if the loop stopped on a match.
					if (myIpv4 == null || String.Compare(myIpv4, uncHost, true) != 0)
					{
						return false;
					}
				}
			}
			return true;
		}

		public string PathToUnc(string fileName, Dictionary<string, string> shares)
		{
			// Any exception is logged, added to M3Us.Instance's errors under this method's name
			// with an Errors notification, and turns into a null result.
			try
			{
			// Only the file's folder is matched against share folders; the file name is appended
			// at the end.
			string fileDir = Path.GetDirectoryName(Path.GetFullPath(fileName));

			if (fileName == null || fileName.Length == 0)
			{
				return null;
			}
			
			// Longest matching share path wins, so C:\Projects beats C:\ for C:\Projects\a\b.mp3,
			// giving \\MACHINE\Projects\a\b.mp3. Only whole folders match, so C:\ProjectsOld is not in C:\Projects.
			var foundShare = shares.Where(share => fileDir.StartsWith(share.Value, StringComparison.CurrentCultureIgnoreCase)
				&& (fileDir.Length == share.Value.Length || share.Value.EndsWith(Path.DirectorySeparatorChar.ToString()) || fileDir[share.Value.Length] == Path.DirectorySeparatorChar)).OrderByDescending(share => share.Value.Length).FirstOrDefault();

			// A default KeyValuePair with a null key means no share contains the folder.
			if (foundShare.Key == null)
			{
				return null;
			}

			StringBuilder newFileName = new StringBuilder();
			// For C:\Projects\b.mp3 the folder equals the Projects share's folder, so the file
			// name is appended directly, giving \\MACHINE\Projects\b.mp3.
			newFileName.Append(@"\\" + Environment.MachineName + Path.DirectorySeparatorChar + foundShare.Key);

			// separate for performance!
			if (String.Compare(fileDir, foundShare.Value, true) == 0)
			{
				// the raw filename is the network name
				if (foundShare.Key[foundShare.Key.Length - 1] != Path.DirectorySeparatorChar)
				{
					newFileName.Append(Path.DirectorySeparatorChar);
				}
				newFileName.Append(Path.GetFileName(fileName));
			}
			else
			{
				// the raw filename is deeper than the share

				string subPath = fileDir.Substring(foundShare.Value.Length + (fileDir[foundShare.Value.Length] == Path.DirectorySeparatorChar? 1 : 0));
				// With share C at C:\, the file C:\Music\x.mp3 has fileDir C:\Music. The share
				// folder already ends in a separator, so subPath is Music and the result is
				// \\MACHINE\C\Music\x.mp3.
				if (subPath.Length == 0 || subPath[0] != Path.DirectorySeparatorChar)
				{
					newFileName.Append(Path.DirectorySeparatorChar);
				}
				newFileName.Append(subPath);
				if (subPath[subPath.Length - 1] != Path.DirectorySeparatorChar)
				{
					newFileName.Append(Path.DirectorySeparatorChar);
				}
				newFileName.Append(Path.GetFileName(fileName));
			}

			return newFileName.ToString();
			}
			catch (Exception e) {
				log.Error(MethodBase.GetCurrentMethod().Name, e);
				M3Us.Instance.AddError(MethodBase.GetCurrentMethod().Name, e.ToString());
				M3Us.Instance.OnPropertyChanged(new PropertyChangedEventArgs("Errors"));
			}
			return null;
		}

		public string UncToPath(string fileName)
		{
			return UncToPath(fileName, DiskShares);
		}
		public string UncToPathAdmin(string fileName)
		{
			return UncToPath(fileName, AdminDiskShares);
		}

		/// <summary>
		/// \\MACHINE\Projects\a\b.mp3 gives the share name Projects, which maps to C:\Projects, so
		/// the result is C:\Projects\a\b.mp3. The result is null for non-UNC input, for a host
		/// other than this machine or for an unknown share. The path needs a separator after the
		/// share name.
		/// </summary>
		protected string UncToPath(string uncName, Dictionary<string, string> shares)
		{
			StringBuilder newFileName = new StringBuilder();
			if (!uncName.StartsWith(@"\\"))
			{
				return null;
			}
			int slashOffset = uncName.IndexOf(Path.DirectorySeparatorChar, 2);
			if (slashOffset < 0)
			{
				return null;
			}
			string hostName = uncName.Substring(2, slashOffset - 2);

			if (!IsLocalShare(uncName))
			{
				return null;
			}

			// find the share to remove the unc part
			int nextSlashPos = uncName.IndexOf(Path.DirectorySeparatorChar, slashOffset + 1);
			string shareName = uncName.Substring(slashOffset + 1, nextSlashPos - slashOffset - 1);

			// Share names compare case-insensitively, so \\MACHINE\projects\a.mp3 also finds
			// Projects.
			var foundShare = shares.Where(share => String.Compare(shareName, share.Key, true) == 0).OrderByDescending(share => share.Value.Length).FirstOrDefault();

			if (String.IsNullOrEmpty(foundShare.Key))
			{
				return null;
			}

			newFileName.Append(foundShare.Value);
			if (!foundShare.Value.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				newFileName.Append(Path.DirectorySeparatorChar);
			}
			newFileName.Append(uncName.Substring(nextSlashPos + 1));
			
			return newFileName.ToString();
		}


		public bool IsUNC(string path)
		{
			if (!path.StartsWith(@"\\"))
			{
				return false;
			}
			// IsUNC and IsUNCAdmin are exact opposites for paths starting with "\\".
			if (IsUNCAdmin(path))
			{
				return false;
			}
			return true;
		}

		public bool IsUNCAdmin(string path)
		{
			if (!path.StartsWith(@"\\"))
			{
				return false;
			}
			// The share after the host ends with '$', as in \\host\C$\a.mp3.
			string[] parts = path.Substring(2).Split(Path.DirectorySeparatorChar);
			// \\host\Music\a.mp3 splits into host, Music and a.mp3. Music has no $, so this
			// returns false and IsUNC returns true.
			if (parts.Length > 1 && parts[1].EndsWith("$"))
			{
				return true;
			}
			return false;
		}
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
	/// <summary>
	/// Fills both tables with fixed entries instead of querying the system through WMI as Shares
	/// does.
	/// </summary>
	public class SharesTest : SharesBase
	{
		
		public override void Load()
		{
			diskShares = new Dictionary<string, string>()
			{
				{
					"C", "C:\\"
				},
				{
					"M", "M:\\"
				},
				{
					"Projects", "C:\\Projects"
				}
			};
			adminDiskShares = new Dictionary<string, string>()
			{
				{
					"C$", "C:\\"
				},
				{
					"M$", "M:\\"
				},
				{
					"E$", "E:\\"
				}
			};
		}
	}
}
