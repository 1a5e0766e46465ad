/*
 * Models one playlist entry for copying: its source file, target paths, sizes, selection checkbox,
 * hard-link flag, processing state and track length. Most setters store the value and then raise
 * PropertyChanged through the inherited OnPropertyChanged, so bound views refresh. ID, Name, the
 * path strings and Checked are plain auto-properties and raise nothing. SizeInBytes reads the file
 * length from disk on first demand.
 */
namespace M3U_Copy.Domain
{
	using System;
	using System.IO;
	using System.ComponentModel;

	using log4net;
	using System.Reflection;

	public class M3U : VMBase
	{
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private long sizeInBytes;
		private long sizeCopiedInBytes;

		private bool? hardlinked;

		public Int64 SizeInBytes
		{
			get
			{
			    // Any value of 0 or less counts as unknown, so a missing or empty file is checked
			    // on disk again on every read.
			    if (sizeInBytes > 0) return sizeInBytes;

			    if (File.Exists(MP3UFilename))
			    {
			        sizeInBytes = new System.IO.FileInfo(MP3UFilename).Length;
			    }
                else
			    {
			        sizeInBytes = 0;
			    }

			    return sizeInBytes;
			}

			set
			{
				sizeInBytes = value;
				// SizeInKB is derived from this value, so it is announced too.
				OnPropertyChanged(new PropertyChangedEventArgs("SizeInBytes"));
				OnPropertyChanged(new PropertyChangedEventArgs("SizeInKB"));

			}
		}

		public Int64 SizeCopiedInBytes
		{
			get { return sizeCopiedInBytes; }
			set
			{
				sizeCopiedInBytes = value;
				OnPropertyChanged(new PropertyChangedEventArgs("SizeCopiedInBytes"));
				OnPropertyChanged(new PropertyChangedEventArgs("SizeCopiedInKB"));
			}
		}

		public Guid ID { get; set; }
		public string Name { get; set; }
		public string MP3UFilename { get; set; }
		public string TargetPath { get; set; }
		public string TargetPlaylistName { get; set; }

		public Int64 SizeInKB
		{
			// Integer division truncates: 1023 bytes give 0 KB, 2047 give 1.
			get { return SizeInBytes / 1024; }
		}

		public Int64 SizeCopiedInKB
		{
			get { return SizeCopiedInBytes / 1024; }
		}

		// Copy this file? Checkbox
		public bool? Checked { get; set; }

		public bool? Hardlinked
		{
			get { return hardlinked; }
			set
			{
				hardlinked = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Hardlinked"));
			}
		}





		// aktueller Zustand in dieser Datei
		private States state;

		public States State
		{
			get { return state; }
			set
			{
				state = value;
				OnPropertyChanged(new PropertyChangedEventArgs("State"));
			}
		}


		// Länge des Tracks
		private int length;

		public int Length
		{
			get { return length; }
			set
			{
				length = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Length"));
			}
		}

		public M3U()
		{
			ID = System.Guid.NewGuid();
			Checked = true;
			Hardlinked = false;
			State = States.Unprocessed;
		}



	}
}
