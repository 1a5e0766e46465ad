/*
 * Builds a real M3Us joined like the program (ConfigurationTest, a do-nothing view, SharesTest),
 * writes playlists and songs into a random temporary folder, then reads or copies through
 * ReadPlaylistAsync or CopyAsync and checks entries, sizes, target names, errors and the written
 * playlist. SetUp runs before each test and creates a fresh folder and view model, so tests share
 * no state. TearDown deletes the whole folder, output included. Each test first writes its files,
 * then starts the task and blocks on its Result before asserting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using NUnit.Framework;

namespace M3U_Copy.Domain
{
	/// <summary>
	/// Reads and copies playlists through M3Us, joined as the program joins it, on files in a
	/// temporary folder.
	/// </summary>
	[TestFixture]
	public class M3UsTests
	{
		/// <summary>
		/// Lets M3Us run with no window: selecting and scrolling do nothing, and no entry is ever
		/// selected.
		/// </summary>
		private class View : IView
		{
			public void SelectGridIndex(int index) { }
			public void SelectGridEntry(M3U entry) { }
			public void ScrollGridIntoView(M3U m3U) { }
			public M3U SelectedGridEntry() { return null; }
		}

		/// <summary>
		/// Reports one disk share named Music and no administrative shares, so only paths under the
		/// Music folder can get a UNC name. Load copies the current value of Music, so Music must
		/// be set before Load runs.
		/// </summary>
		private class LocalShares : SharesBase
		{
			public string Music;
			public override void Load()
			{
				diskShares = new Dictionary<string, string> { { "Music", Music } };
				adminDiskShares = new Dictionary<string, string>();
			}
		}

		/// <summary>
		/// Code page 1252 keeps "ö" as the single byte 0xF6, which the .m3u test looks for in the
		/// written file.
		/// </summary>
		private static readonly Encoding Windows1252 = Encoding.GetEncoding(1252);
		/// <summary>
		/// Expected paths are built with the platform's separator, so they match what Path.Combine
		/// produces.
		/// </summary>
		private static readonly string Sep = Path.DirectorySeparatorChar.ToString();

		private string dir;
		private string target;
		private ConfigurationTest conf;
		private M3Us m3us;

		[SetUp]
		public void SetUp()
		{
			dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			target = Path.Combine(dir, "out");
			Directory.CreateDirectory(dir);
			// A test thread has no SynchronizationContext by default; this plain one gives the
			// async read and copy a current context.
			SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());

			conf = new ConfigurationTest();
			// Real copies are made, so the test can compare the bytes of source and target files.
			conf.Hardlink = false;
			conf.MP3UFilename = Path.Combine(dir, "list.m3u8");
			conf.TargetPath = target;
			conf.MP3UFilenameOut = Path.Combine(target, "list_Copy.m3u8");
			m3us = new M3Us(conf, new View());
			conf.ViewModel = m3us;
			m3us.Shares = new SharesTest();
		}

		[TearDown]
		public void TearDown()
		{
			Directory.Delete(dir, true);
		}

		private string Song(string name, int size)
		{
			string path = Path.Combine(dir, name);
			// Byte i is i truncated to a byte, so the file holds exactly size bytes, and size
			// becomes the entry's SizeInBytes.
			File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)i).ToArray());
			return path;
		}

		private void Playlist(Encoding encoding, params string[] lines)
		{
			File.WriteAllLines(conf.MP3UFilename, lines, encoding);
		}

		private void TwoSongs()
		{
			// Sizes 3000 and 20000 give the playlist total of 23000 checked in the first test.
			Playlist(Encoding.UTF8, "#EXTM3U", "#EXTINF:123,Artist - One", Song("one.mp3", 3000), "#EXTINF:45,Two", Song("two.mp3", 20000));
		}

		private bool Read()
		{
			// True only means the read was started; Result blocks until the task ends and returns
			// its success.
			Assert.IsTrue(m3us.ReadPlaylistAsync(true));
			return m3us.ReadPlaylistTask.Result;
		}

		private bool Copy()
		{
			Assert.IsTrue(m3us.CopyAsync());
			return m3us.CopyTask.Result;
		}

		[Test]
		public void ReadsEntriesWithSizesAndTargets()
		{
			TwoSongs();

			Assert.IsTrue(Read());

			Assert.AreEqual(new[] { "Artist - One", "Two" }, m3us.Entries.Select(e => e.Name).ToArray());
			Assert.AreEqual(new[] { 123, 45 }, m3us.Entries.Select(e => e.Length).ToArray());
			Assert.AreEqual(new long[] { 3000, 20000 }, m3us.Entries.Select(e => e.SizeInBytes).ToArray());
			Assert.AreEqual(23000, m3us.SizeInBytes);
			Assert.AreEqual(Path.Combine(target, "one.mp3"), m3us.Entries[0].TargetPath);
			Assert.AreEqual("." + Sep + "two.mp3", m3us.Entries[1].TargetPlaylistName);
			CollectionAssert.IsEmpty(m3us.Errors);
		}

		[Test]
		public void BlankLinesBetweenEntriesAreSkipped()
		{
			Playlist(Encoding.UTF8, "#EXTM3U", "#EXTINF:1,One", Song("one.mp3", 10), "", "#EXTINF:2,Two", Song("two.mp3", 10));

			Assert.IsTrue(Read());

			Assert.AreEqual(new[] { "One", "Two" }, m3us.Entries.Select(e => e.Name).ToArray());
		}

		[Test]
		public void UncPathsAreGivenOnlyInsideASharedFolder()
		{
			conf.UseUNCPaths = true;
			// musicOld starts with the same letters as the shared folder "music" but lies outside
			// it, so two.mp3 must keep its relative name: a shared prefix alone is not enough.
			m3us.Shares = new LocalShares { Music = Path.Combine(dir, "music") };
			Directory.CreateDirectory(Path.Combine(dir, "music"));
			Directory.CreateDirectory(Path.Combine(dir, "musicOld"));
			Playlist(Encoding.UTF8, "#EXTM3U", "#EXTINF:1,One", Song(Path.Combine("music", "one.mp3"), 10), "#EXTINF:2,Two", Song(Path.Combine("musicOld", "two.mp3"), 10));

			Assert.IsTrue(Read());

			Assert.AreEqual(@"\\" + Environment.MachineName + Sep + "Music" + Sep + "one.mp3", m3us.Entries[0].TargetPlaylistName);
			Assert.AreEqual("." + Sep + "two.mp3", m3us.Entries[1].TargetPlaylistName);
		}

		[Test]
		public void AdministrativeSharePathsAreToldFromOtherShares()
		{
			string host = @"\\" + Environment.MachineName + Sep;

			Assert.IsTrue(m3us.Shares.IsUNCAdmin(host + "C$" + Sep + "one.mp3"));
			Assert.IsFalse(m3us.Shares.IsUNC(host + "C$" + Sep + "one.mp3"));
			Assert.IsFalse(m3us.Shares.IsUNCAdmin(host + "Music" + Sep + "one.mp3"));
			Assert.IsTrue(m3us.Shares.IsUNC(host + "Music" + Sep + "one.mp3"));
		}

		[Test]
		public void MissingHeaderStopsTheRead()
		{
			conf.IgnoreErrors = false;
			Playlist(Encoding.UTF8, "#EXTINF:123,One", Song("one.mp3", 10));

			Assert.IsFalse(Read());

			CollectionAssert.IsEmpty(m3us.Entries);
			// Read errors are attached to the configuration's MP3UFilename property, where
			// GetErrors finds them.
			CollectionAssert.Contains(conf.GetErrors("MP3UFilename"), Properties.Resources.ExpectedEXTM3U);
		}

		[Test]
		public void ReadErrorComesInGermanWithAGermanUICulture()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
			conf.IgnoreErrors = false;
			Playlist(Encoding.UTF8, "#EXTINF:123,One");

			// The culture is changed only around the read and restored in finally, so later tests
			// keep their language.
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
			try
			{
				Read();
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture = culture;
			}

			CollectionAssert.Contains(conf.GetErrors("MP3UFilename"), "#EXTM3U erwartet");
		}

		[TestCase(true, 2)]
		[TestCase(false, 0)]
		public void MissingFileIsKeptOnlyWhenErrorsAreIgnored(bool ignoreErrors, int entries)
		{
			// With IgnoreErrors the missing file stays as an entry with errors and adds no size,
			// so the total is 10 from two.mp3 alone; without it the read ends with no entries.
			conf.IgnoreErrors = ignoreErrors;
			Playlist(Encoding.UTF8, "#EXTM3U", "#EXTINF:1,Gone", Path.Combine(dir, "gone.mp3"), "#EXTINF:2,Two", Song("two.mp3", 10));

			Read();

			Assert.AreEqual(entries, m3us.Entries.Count);
			if (ignoreErrors)
			{
				Assert.IsTrue(m3us.Entries[0].HasErrors);
				Assert.IsFalse(m3us.Entries[1].HasErrors);
				Assert.AreEqual(10, m3us.SizeInBytes);
			}
		}

		[Test]
		public void M3uIsReadAndWrittenInCodePage1252()
		{
			conf.MP3UFilename = Path.Combine(dir, "list.m3u");
			conf.MP3UFilenameOut = Path.Combine(target, "list_Copy.m3u");
			Playlist(Windows1252, "#EXTM3U", "#EXTINF:7,Björk", Song("björk.mp3", 10));

			Assert.IsTrue(Copy());

			Assert.AreEqual("Björk", m3us.Entries.Single().Name);
			byte[] written = File.ReadAllBytes(conf.MP3UFilenameOut);
			CollectionAssert.Contains(written, (byte)0xF6);
			StringAssert.Contains("#EXTINF:7,Björk", Windows1252.GetString(written));
		}

		[Test]
		public void CopyCopiesFilesAndWritesThePlaylist()
		{
			TwoSongs();
			var busy = new List<bool>();
			// Records IsBusy at every change; the first recorded value must be true, meaning the
			// copy raised busy when it started.
			m3us.PropertyChanged += (sender, e) => { if (e.PropertyName == "IsBusy") busy.Add(m3us.IsBusy); };

			Assert.IsTrue(Copy());

			Assert.IsTrue(busy[0]);
			CollectionAssert.AreEqual(File.ReadAllBytes(Path.Combine(dir, "two.mp3")), File.ReadAllBytes(Path.Combine(target, "two.mp3")));
			CollectionAssert.AreEqual(File.ReadAllBytes(Path.Combine(dir, "one.mp3")), File.ReadAllBytes(Path.Combine(target, "one.mp3")));
			Assert.IsTrue(m3us.Entries.All(e => e.State == States.Copied && e.SizeCopiedInBytes == e.SizeInBytes));
			Assert.AreEqual(m3us.SizeInBytes, m3us.SizeCopiedInBytes);
			Assert.AreEqual(new[] { "#EXTM3U", "#EXTINF:123,Artist - One", "." + Sep + "one.mp3", "#EXTINF:45,Two", "." + Sep + "two.mp3" },
				File.ReadAllLines(conf.MP3UFilenameOut));
		}

		[Test]
		public void OutputPlaylistWithoutAFolderIsWrittenToTheWorkingFolder()
		{
			string workingFolder = Environment.CurrentDirectory;
			// A name with no folder is written relative to the working folder, which is pointed at
			// the temporary folder and restored in finally. With RelativePaths off, the written
			// lines hold full target paths.
			conf.MP3UFilenameOut = "list_Copy.m3u8";
			conf.RelativePaths = false;
			TwoSongs();

			Environment.CurrentDirectory = dir;
			try
			{
				Assert.IsTrue(Copy());
			}
			finally
			{
				Environment.CurrentDirectory = workingFolder;
			}

			Assert.AreEqual(new[] { "#EXTM3U", "#EXTINF:123,Artist - One", Path.Combine(target, "one.mp3"), "#EXTINF:45,Two", Path.Combine(target, "two.mp3") },
				File.ReadAllLines(Path.Combine(dir, "list_Copy.m3u8")));
		}

		[Test]
		public void OnlyRewritePlaylistCopiesNothing()
		{
			conf.OnlyRewritePlaylist = true;
			conf.RelativePaths = false;
			TwoSongs();

			Assert.IsTrue(Copy());

			// Only the rewritten playlist lands in the target folder, and its lines still point to
			// the source files.
			Assert.AreEqual(new[] { conf.MP3UFilenameOut }, Directory.GetFiles(target));
			CollectionAssert.IsSubsetOf(new[] { Path.Combine(dir, "one.mp3"), Path.Combine(dir, "two.mp3") }, File.ReadAllLines(conf.MP3UFilenameOut));
		}

		[Test]
		public void FailureInsideTheReadIsReported()
		{
			// With no output playlist name, the read is expected to fail with one error that names
			// the playlist.
			conf.MP3UFilenameOut = null;
			TwoSongs();

			Assert.IsFalse(Read());

			StringAssert.Contains(conf.MP3UFilename, m3us.Errors.Single());
		}
	}
}
