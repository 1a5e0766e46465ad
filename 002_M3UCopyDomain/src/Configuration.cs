/*
 * Holds the program's settings as properties that read and write through the application object's
 * IApp setting store, and checks each path as it is set, recording messages with the error methods
 * inherited from VMBase. The setters for the input playlist, target folder and output name notify
 * both this object and the M3Us singleton. They raise a Loading flag around the nested calls they
 * make to one another, and each starts ReadPlaylistAsync only while ViewModel.Loading is false.
 * The output playlist name is kept in a field and, until the user gives one, is rebuilt from the
 * input name and the target folder. The file also carries an in-memory test configuration and
 * three one-way WPF value converters used for display.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Diagnostics;
using System.Reflection;
using M3U_Copy.Domain.Properties;
using log4net;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace M3U_Copy.Domain
{
	/// <summary>
	/// Settings live in the IApp store rather than in this object, so only the output name is held
	/// per instance.
	/// </summary>
	public class Configuration : VMBase, IConfiguration
	{
		#region Members

		/// <summary>
		/// Must be assigned before MP3UFilename, TargetPath, Hardlink or MP3UFilenameOut is set,
		/// because their setters dereference it.
		/// </summary>
		public M3Us ViewModel
		{
			get;
			set;
		}

		#endregion // Members

		#region Constructor

		public Configuration()
		{
			// Starts true; the MP3UFilename setter sets it again on each accepted change, and
			// nothing in this class clears it.
			MP3UFilenameChanged = true;
		}

		#endregion // Constructor

		#region Methods

		/// <summary>
		/// Reruns the path checks by assigning each path property to itself, with
		/// M3Us.Instance.Loading raised meanwhile and its earlier value restored afterward. Returns
		/// HasErrors, so true means at least one check failed. The MP3UFilename setter returns
		/// early on an unchanged value unless ViewModel.ApplicationStarting is set, so its check
		/// only reruns at start-up.
		/// </summary>
		public bool Validate()
		{
			bool current = M3Us.Instance.Loading;
			M3Us.Instance.Loading = true;

			TargetPath = TargetPath;
			MP3UFilename = MP3UFilename;
			MP3UFilenameOut = MP3UFilenameOut;

			M3Us.Instance.Loading = current;

			return HasErrors;
		}

		#endregion // Methods

		#region Members

		/// <summary>
		/// Becomes true once the user sets MP3UFilenameOut and then stays true, so later
		/// reassignments keep the given value instead of rebuilding the default.
		/// </summary>
		public bool MP3UFilenameOutSetFromOwnInput = false;

		/// <summary>
		/// Unlike the other settings, the output path is kept only in this field and not in the
		/// IApp store.
		/// </summary>
		private string mP3UFilenameOut;

		#endregion // Members

		#region Properties

		public string MP3UFilename
		{
			get { return iApp.GetStringSetting("MP3UFilename"); }
			set
			{
				// An unchanged value is ignored except while the application is starting, when the
				// setter runs fully for the stored name.
				if (MP3UFilename == value && !ViewModel.ApplicationStarting)
					return;
				MP3UFilenameChanged = true;
				
				iApp.SetStringSetting("MP3UFilename", value);
				
				RemoveError("MP3UFilename");
				if (string.IsNullOrEmpty(value))
				{
					log.Error(Resources.SpecifyInputFile);
					AddError("MP3UFilename",Resources.SpecifyInputFile);
				}
				else
					if (!File.Exists(value))
				{
					log.Error(Resources.InputFileDoesNotExist);
						AddError("MP3UFilename",Resources.InputFileDoesNotExist + ": " + value);
				}

				// Reassigning MP3UFilenameOut rebuilds its default name from the new input, and
				// with ViewModel.Loading raised that setter does not start its own read.
				bool current = M3Us.Instance.Loading;
				ViewModel.Loading = true;
				OnPropertyChanged(new PropertyChangedEventArgs("MP3UFilename"));
				M3Us.Instance.OnPropertyChanged(new PropertyChangedEventArgs("Conf"));
				M3Us.Instance.OnPropertyChanged(new PropertyChangedEventArgs("Entries"));
				MP3UFilenameOut = MP3UFilenameOut;
				M3Us.Instance.Loading = current;
				if (!ViewModel.Loading)
				{
					log.Debug("MP3UFilename is calling ReadPlaylistAsync.");
					ViewModel.ReadPlaylistAsync(false);
				}
				else
				{
					log.Debug("MP3UFilename: someone is already loading the playlist. Do not call ReadPlaylistAsync.");
				}
				ViewModel.Loading = current;
			}
		}

		public bool MP3UFilenameChanged { get; set; }

		public string TargetPath
		{
			get { return iApp.GetStringSetting("TargetPath"); }
			set
			{
				// The value is saved before it is checked, so an invalid path is still stored and
				// only flagged in the error list.
				iApp.SetStringSetting("TargetPath", value);
				RemoveError("TargetPath");
				if (!OS.IsWritable(ViewModel.ConvertToAbsolutePath(OS.AssemblyDirectory, value)))
				{
					log.Error(Resources.TargetPathIsInvalid);
					AddError("TargetPath",Resources.TargetPathIsInvalid + ": " + value);
				}
				OnPropertyChanged(new PropertyChangedEventArgs("TargetPath"));
				M3Us.Instance.OnPropertyChanged(new PropertyChangedEventArgs("Conf"));
				bool current = M3Us.Instance.Loading;
				M3Us.Instance.Loading = true;
				// The output name is rebuilt because its default folder is the target folder.
				MP3UFilenameOut = MP3UFilenameOut;
				M3Us.Instance.Loading = current;
				if (!ViewModel.Loading)
				{
					ViewModel.ReadPlaylistAsync(false);
				}
			}
		}

		public bool RemoveDrives
		{
			get { return iApp.GetBoolSetting("RemoveDrives"); }
			set
			{
				iApp.SetBoolSetting("RemoveDrives", value);
				OnPropertyChanged(new PropertyChangedEventArgs("RemoveDrives"));
				M3Us.Instance.OnPropertyChanged(new PropertyChangedEventArgs("Conf"));
			}
		}

		public bool Flatten
		{
			get { return iApp.GetBoolSetting("Flatten"); }
			set
			{
				iApp.SetBoolSetting("Flatten", value);
				OnPropertyChanged(new PropertyChangedEventArgs("Flatten"));
				M3Us.Instance.OnPropertyChanged(new PropertyChangedEventArgs("Conf"));
			}
		}

		/// <summary>
		/// This and the following plain settings save without raising PropertyChanged or being
		/// checked.
		/// </summary>
		public bool IgnoreErrors
		{
			get { return iApp.GetBoolSetting("IgnoreErrors"); }
			set
			{
				iApp.SetBoolSetting("IgnoreErrors", value);
			}
		}

		public bool Hardlink
		{
			get { return iApp.GetBoolSetting("Hardlink"); }
			set
			{
				bool current = M3Us.Instance.Loading;
				ViewModel.Loading = true;
				iApp.SetBoolSetting("Hardlink", value);
				ViewModel.Loading = current;
			}
		}

		public bool OnlyRewritePlaylist
		{
			get { return iApp.GetBoolSetting("OnlyRewritePlaylist"); }
			set
			{
				iApp.SetBoolSetting("OnlyRewritePlaylist", value);
			}
		}

		public bool RelativePaths
		{
			get { return iApp.GetBoolSetting("RelativePaths"); }
			set
			{
				iApp.SetBoolSetting("RelativePaths", value);
			}
		}

		public bool UseUNCPaths
		{
			get { return iApp.GetBoolSetting("UseUNCPaths"); }
			set
			{
				iApp.SetBoolSetting("UseUNCPaths", value);
			}
		}

		public bool UseAdministrativeShares
		{
			get { return iApp.GetBoolSetting("UseAdministrativeShares"); }
			set
			{
				iApp.SetBoolSetting("UseAdministrativeShares", value);
			}
		}

		public string Language
		{
			get { return iApp.GetStringSetting("Language"); }
			set
			{
				iApp.SetStringSetting("Language", value);
			}
		}

		public string MP3UFilenameOut {
			get
			{
				return mP3UFilenameOut;
			}
			set
			{
				// Frame 1 is the caller of this setter. A caller named InvokeMethod is treated as
				// the user's input, while reassignments from this class's own setters and from
				// Validate come from other frames.
				StackFrame currentFrame = new StackFrame(1);
				string defaultOut = null;
				if (currentFrame != null && currentFrame.GetMethod().Name == "InvokeMethod")
				{
					// this was set by the user
					mP3UFilenameOut = value;
					MP3UFilenameOutSetFromOwnInput = true;
				}
				else
				{
					if (MP3UFilenameOutSetFromOwnInput)
					{
						// leave previously set output alone
						mP3UFilenameOut = value;
					}
					else
					{
						// not set by the user, set it automatically
						string mP3UFilenameOnly = Path.GetFileName(MP3UFilename);
						// For input C:\mp3s\playlist.m3u8 the name becomes playlist_X.m3u8, where
						// X is Resources.Copy; with no input name it is M3U_X.m3u8.
						if (string.IsNullOrEmpty(mP3UFilenameOnly))
						{
							mP3UFilenameOnly = "M3U_" + Resources.Copy + ".m3u8";
						}
						else
						{
							mP3UFilenameOnly = Path.GetFileNameWithoutExtension(mP3UFilenameOnly) + "_" + Resources.Copy + Path.GetExtension(mP3UFilenameOnly);
						}

						string mP3UFilenameOutDir = null;
						// With OnlyRewritePlaylist the copy goes beside the input, as in
						// C:\mp3s\playlist_X.m3u8; otherwise it goes into TargetPath, as in
						// C:\playlists\playlist_X.m3u8. A missing folder falls back to C:, giving
						// C:\playlist_X.m3u8.
						if (OnlyRewritePlaylist)
						{
							if (string.IsNullOrEmpty(MP3UFilename))
							{
								mP3UFilenameOutDir = "C:";
							}
							else
							{
								mP3UFilenameOutDir = Path.GetDirectoryName(MP3UFilename);
								if (string.IsNullOrEmpty(mP3UFilenameOutDir))
								{
									mP3UFilenameOutDir = "C:";
								}
							}
							defaultOut = mP3UFilenameOutDir + Path.DirectorySeparatorChar + mP3UFilenameOnly;
						}
						else
						{
							if (string.IsNullOrEmpty(TargetPath))
							{
								mP3UFilenameOutDir = "C:";
							}
							else
							{
								mP3UFilenameOutDir = TargetPath;

								if (string.IsNullOrEmpty(mP3UFilenameOutDir))
								{
									mP3UFilenameOutDir = "C:";
								}
							}
							defaultOut = mP3UFilenameOutDir + Path.DirectorySeparatorChar + mP3UFilenameOnly;
						}

						mP3UFilenameOut = defaultOut;
					}
				}
				RemoveError("MP3UFilenameOut");
				// An empty name fails, and so does a name with a drive letter whose drive
				// IsWritableDrive rejects, such as one on a CD-ROM drive. Paths without a drive
				// letter, such as UNC paths, are not checked here.
				if (string.IsNullOrEmpty(mP3UFilenameOut) ||
					(mP3UFilenameOut.Length >= 2 && mP3UFilenameOut[1] == ':' && !OS.IsWritableDrive(mP3UFilenameOut)))
				{
					AddError("MP3UFilenameOut",Resources.MP3UFilenameOut_IllegalDrive);
				}
				OnPropertyChanged(new PropertyChangedEventArgs("MP3UFilenameOut"));
				M3Us.Instance.OnPropertyChanged(new PropertyChangedEventArgs("Conf"));
				// During the nested calls from MP3UFilename and TargetPath, ViewModel.Loading is
				// set, so no second read starts from here.
				if (!ViewModel.Loading)
				{
					ViewModel.ReadPlaylistAsync(false);
				}
			}
		}

		/// <summary>
		/// Read once when the object is created; all settings except the output name go through it.
		/// </summary>
		public IApp iApp = (IApp)Application.Current;

		protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


		#endregion // Properties

	}

	/// <summary>
	/// Keeps every setting in plain auto-properties with no storage, checks or notifications; the
	/// constructor seeds sample paths.
	/// </summary>
	internal class ConfigurationTest : VMBase, IConfiguration
	{
		public M3Us ViewModel
		{
			get;
			set;
		}
		public bool Validate()
		{
			return true;
		}

		public string MP3UFilename
		{
			get;set;
		}
		public string TargetPath
		{
			get;set;
		}
		public bool RemoveDrives
		{
			get;set;
		}
		public bool Flatten
		{
			get;set;
		}
		public bool IgnoreErrors
		{
			get;set;
		}
		public bool Hardlink
		{
			get;set;
		}
		public bool OnlyRewritePlaylist
		{
			get;set;
		}
		public bool RelativePaths
		{
			get;set;
		}
		public bool UseUNCPaths
		{
			get;set;
		}
		public bool UseAdministrativeShares
		{
			get;set;
		}
		public string Language
		{
			get;set;
		}
		public string MP3UFilenameOut
		{
			get;set;
		}
		public bool MP3UFilenameChanged
		{
			get;set;
		}

		public ConfigurationTest()
		{
			Flatten = true;
			RelativePaths = true;
			IgnoreErrors = true;
			Hardlink = true;
			MP3UFilename = "C:\\mp3s\\playlist.m3u8";
			TargetPath = "C:\\playlists";
		}
	}

	/// <summary>
	/// Picks a row background from a States value, and states without a case stay white. The value
	/// must be a States, or the cast throws.
	/// </summary>
	public class StateToBackgroundConverter : System.Windows.Data.IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			States state = (States)value;

			Brush bgColor = Brushes.White;

			switch (state)
			{
				case States.Unprocessed:
					bgColor = Brushes.White;
					break;
				case States.Copied:
					bgColor = Brushes.Green;
					break;
				case States.Errors:
					bgColor = Brushes.Red;
					break;
				case States.Processing:
					bgColor = Brushes.Yellow;
					break;
				case States.Warnings:
					bgColor = Brushes.Orange;
					break;
				case States.Duplicate:
					bgColor = Brushes.Brown;
					break;
				case States.CheckingForDuplicate:
					bgColor = Brushes.LightYellow;
					break;
				default:
					break;
			}

			return bgColor;
		}

		/// <summary>
		/// Bindings using these converters must be one-way, because ConvertBack throws.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException("The method or operation is not implemented.");
		}

		#endregion

	}
	public class StringToResource : System.Windows.Data.IValueConverter
	{

		#region IValueConverter Members

		/// <summary>
		/// Uses the bound string as a key into the application's resources and returns the string
		/// found, or an empty string when the key is not found.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string loc = (string)Application.Current.TryFindResource((value as string));
			if (loc == null)
				return "";
			else
				return loc;
		}


		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
	public class NegateBool : System.Windows.Data.IValueConverter
	{

		#region IValueConverter Members

		/// <summary>
		/// The value must be a bool; it is unboxed and inverted.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return !((bool)value);
		}


		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
