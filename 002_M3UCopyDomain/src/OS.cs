/*
 * Answers questions about the local machine for the copy logic: whether the OS is supported,
 * whether the user is an administrator, whether a path lies on a drive that can be written to or
 * can take a hard link, and where the running assembly lives. The drive checks read one DriveInfo
 * list that is fetched on first use and then reused. They identify a drive by upper-casing the
 * path's first three characters, such as C:\, and matching that against DriveInfo.Name.
 */
using System.Runtime.InteropServices;
using System;
using Microsoft.Win32;
using System.Linq;
using System.IO;
using log4net;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Reflection;

namespace M3U_Copy.Domain
{
	public static class OS
	{
		#region Imports

		/// <summary>
		/// Win32 CreateHardLink takes the new link name first and the existing file second;
		/// IntPtr.Zero is passed when there are no security attributes.
		/// </summary>
		[DllImport("Kernel32.dll", EntryPoint = "CreateHardLink", CharSet = CharSet.Unicode)]
		public static extern bool CreateHardLink(
			 string lpFileName,
			 string lpExistingFileName,
			 IntPtr lpSecurityAttributes
			);

		#endregion // Imports

		#region Members

		static DriveInfo[] drives;

		#endregion // Members

		#region Methods

		public static bool IsAdmin()
		{
			return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
		}

		#endregion // Methods

		#region Properties

		/// <summary>
		/// Fetched once on first access and reused, so drives mounted later are not seen by the
		/// checks.
		/// </summary>
		static DriveInfo[] Drives
		{
			get {
				if (drives == null)
				{
					drives = DriveInfo.GetDrives();
				}
				return drives;
			}
		}

		/// <summary>
		/// Checks if a path is writable
		/// Does not work for UNC paths
		/// </summary>
		public static bool IsWritableDrive(string path, string format = null)
		{
			if (String.IsNullOrEmpty(path))
			{
				return false;
			}
			if (path.Length < 3)
			{
				return false;
			}
			if (path[1] != ':')
			{
				return false;
			}

			// A path like d:\music\a.mp3 becomes D:\, the form DriveInfo.Name uses.
			DriveInfo driveInfo = Drives.Where(d => d.Name == path.Substring(0, 3).ToUpper()).FirstOrDefault();
			if (driveInfo == null)
			{
				return false;
			}
			if (driveInfo.DriveType == DriveType.CDRom || driveInfo.DriveType == DriveType.Unknown)
			{
				return false;
			}

			// Null format accepts any file system; a drive that is not ready has none to read.
			return format == null || (driveInfo.IsReady && driveInfo.DriveFormat == format);
		}
	
		/// <summary>
		/// Checks if the current OS is supported by m3u-copy
		/// /// </summary>
		public static bool OSSupported()
		{
			Version vista = new Version(6, 0);
			log.Info(Environment.GetCommandLineArgs()[0]);

			// Requires the NT platform at version 6.0 or later; the executable path is logged
			// before the check.
			if (Environment.OSVersion.Platform != PlatformID.Win32NT || Environment.OSVersion.Version < vista)
			{
				log.Error("OS not supported");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Tests if an output directory can create hardlinks
		/// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/fileio/fs/createhardlink.asp
		/// http://support.microsoft.com/default.aspx?scid=kb;en-us;194055
		/// http://support.microsoft.com/kb/184372/en-us
		/// </summary>
		public static bool CanHardLink(string fromPath, string toPath)
		{
			string fromDrive;
			if (String.IsNullOrEmpty(fromPath))
			{
				return false;
			}
			if (fromPath.Length >= 3 &&
				Char.IsLetter(fromPath[0]) &&
				fromPath[1] == Path.VolumeSeparatorChar &&
				fromPath[2] == Path.DirectorySeparatorChar)
			{
				fromDrive = fromPath.Substring(0, 3).ToUpper();
			}
			else
			{
				return false;
			}
			// The source must be on a fixed, removable or RAM drive formatted as NTFS.
			if (!Drives.Where(x => (
					x.Name == fromDrive &&
						((x.DriveType == DriveType.Fixed ||
						x.DriveType == DriveType.Removable ||
						x.DriveType == DriveType.Ram) &&
						x.DriveFormat == "NTFS")
				)).Any())
			{
				return false;
			}

			string toDrive;
			if (String.IsNullOrEmpty(toPath))
			{
				return false;
			}
			if (toPath.Length >= 3 &&
				Char.IsLetter(toPath[0]) &&
				toPath[1] == ':' &&
				toPath[2] == '\\')
			{
				toDrive = toPath.Substring(0, 3).ToUpper();
			}
			else
			{
				return false;
			}
			if (!IsWritableDrive(toDrive, "NTFS"))
			{
				return false;
			}
			// With both drives accepted, only sharing a drive matters: C:\a.mp3 to C:\out\ gives
			// true, while C:\a.mp3 to D:\out\ gives false.
			return fromDrive == toDrive;
		}

		/// <summary>
		/// Tests if an path is writable
		/// this is necessary for network drives
		/// Vista filesystem VirtualStore
		/// </summary>
		public static bool IsWritable(string path)
		{
			string toDrive = null;
			if (String.IsNullOrEmpty(path))
			{
				return false;
			}
			// UNC paths are accepted without any check, while drive paths need a fixed, removable,
			// network or RAM drive.
			if (path.StartsWith(@"\\"))
			{
				return true;
			}
			else
			{
				if (path.Length >= 3 &&
					Char.IsLetter(path[0]) &&
					path[1] == ':' &&
					path[2] == '\\')
				{
					toDrive = path.Substring(0, 3).ToUpper();
				}
				else
				{
					return false;
				}
			}
			if (Drives.Where(x => (
				x.Name == toDrive &&
				(x.DriveType == DriveType.Fixed ||
				x.DriveType == DriveType.Removable ||
				x.DriveType == DriveType.Network ||
				x.DriveType == DriveType.Ram)
			)).Any())
			{
				return true;
			}
			return false;
		}
		public static string AssemblyDirectory
		{
			get
			{
				// CodeBase is a file URI; its path part is unescaped, so %20 becomes a space,
				// before the folder is taken.
				UriBuilder uri = new UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
				string path = Uri.UnescapeDataString(uri.Path);
				return Path.GetDirectoryName(path);
			}
		}

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		#endregion // Properties

	}
}
