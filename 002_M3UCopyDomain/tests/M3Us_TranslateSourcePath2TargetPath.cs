/*
 * NUnit tests that pin down how M3Us.TranslateSourcePath2TargetPath fills an entry's
 * TargetPlaylistName and TargetPath from its MP3UFilename under different Flatten, RemoveDrives,
 * RelativePaths and OnlyRewritePlaylist settings. Each test edits the fresh objects built in
 * SetUp, calls the translation once and compares both results ignoring case. Where the source and
 * the output playlist share a drive, TargetPlaylistName comes out relative to the folder of
 * MP3UFilenameOut. TargetPath stays absolute unless TargetPath itself is relative. UNC sources and
 * OnlyRewritePlaylist leave TargetPath null.
 */
using log4net;
using System.Reflection;


using NUnit.Framework;

namespace M3U_Copy.Domain
{
	/* Wann verwende ich TestFixtureSetup / Teardown gegenüber SetUp / Teardown
	 * Wenn du den Zustand von irgend etwas änderst, z.B. eine Datenbank erstellst,
	 * eine Datei löschst, den lokalen Pfad änderst, sollten diese Schritte in SetUp / Teardown
	 * abgelegt werden. Dann wird dieser Code immer ausgeführt und stellt sicher dass der Test immer
	 * identisch ist.
	 *
	 * Schritte, welche nur 1× durchgeführt werden, z.B. die Verbindung zur Datenbank, das Einlesen von Konfigdateien
	 * sollten in den TestFixtureSetup/ TestFixtureTeardown Blöcken stehen
	 */

	[TestFixture]
	[Platform("Win")]
	public class M3Us_TranslateSourcePath2TargetPath
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/* Basisinstanzen
		 */
		private M3Us m3us;
		private M3U m3u;
		private IConfiguration conf;

		/// <summary>
		/// The [SetUp] attribute, not the method name, decides timing: NUnit runs this before every
		/// test, so flags a test changes on conf never reach the next test.
		/// </summary>
		[SetUp]
		public void TestFixtureSetup()
		{
			m3u = new M3U();
			m3u.Name = "AC DC Thunderstruck";
			m3u.MP3UFilename = @"M:\Archive public\YouTube\AC DC Thunderstruck.mp4";

			conf = new ConfigurationTest();
			conf.MP3UFilename = @"C:\temp\Video.m3u8";
			conf.TargetPath = @"M:\Playlists";
			conf.MP3UFilenameOut = @"c:\temp\playlist\gothic.m3u8";

			// Flags are set through both conf and m3us.Conf in these tests, so they only take
			// effect if M3Us exposes the object passed here.
			m3us = new M3Us(conf, null);
			// Shares is swapped for SharesTest before any translation, so the tests run against
			// that table.
			m3us.Shares = new SharesTest();
		}

		// "http://stackoverflow.com/questions/4058090/how-can-i-improve-nunit-assertions-when-comparing-strings-ignoring-case

		// Test sollen immer unabhängig von einander sein. Greifen mehrere Tes auf eine Ressource (Datei, Datenbank),
		// muss diese Nachhaltig (keinen Seiteneffekt hinterlassend) sein.

		[Test]
		[Category("Nondestructive")]
		public void RelativePaths_false()
		{
			// Relative Pfade verwenden ist abgeschaltet
			m3us.Conf.RelativePaths = false;

			m3us.TranslateSourcePath2TargetPath(m3u);
			// Flattened: only the file name survives and is joined to M:\Playlists; with
			// RelativePaths off both results are the same absolute path.
			StringAssert.AreEqualIgnoringCase(@"M:\Playlists\AC DC Thunderstruck.mp4", m3u.TargetPlaylistName);
			StringAssert.AreEqualIgnoringCase(@"M:\Playlists\AC DC Thunderstruck.mp4", m3u.TargetPath);
		}

		[Test]
		[Category("Nondestructive")]
		public void Flatten_false__RelativePaths_false()
		{
			// Flatte  und Relative Pfade verwenden ist abgeschaltet
			m3us.Conf.Flatten = false;
			m3us.Conf.RelativePaths = false;

			m3us.TranslateSourcePath2TargetPath(m3u);
			// Without flattening the source tree is kept and the drive letter becomes a folder:
			// M:\ plus Archive public\YouTube becomes M:\Playlists\M\Archive public\YouTube.
			StringAssert.AreEqualIgnoringCase(@"M:\Playlists\M\Archive public\YouTube\AC DC Thunderstruck.mp4", m3u.TargetPlaylistName);
			StringAssert.AreEqualIgnoringCase(@"M:\Playlists\M\Archive public\YouTube\AC DC Thunderstruck.mp4", m3u.TargetPath);
		}

		[Test]
		[Category("Nondestructive")]
		public void Flatten_false__RemoveDrives__RelativePaths_false()
		{
			// Flatte  und Relative Pfade verwenden ist abgeschaltet
			m3us.Conf.Flatten = false;
			// RemoveDrives drops that drive-letter folder, so the tree starts directly under
			// M:\Playlists.
			m3us.Conf.RemoveDrives = true;
			m3us.Conf.RelativePaths = false;

			m3us.TranslateSourcePath2TargetPath(m3u);
			StringAssert.AreEqualIgnoringCase(@"M:\Playlists\Archive public\YouTube\AC DC Thunderstruck.mp4", m3u.TargetPlaylistName);
			StringAssert.AreEqualIgnoringCase(@"M:\Playlists\Archive public\YouTube\AC DC Thunderstruck.mp4", m3u.TargetPath);
		}

		[Test]
		[Category("Nondestructive")]
		public void Flatten_false__RemoveDrives__OnSamedrive()
		{
			m3u.MP3UFilename = @"C:\Archive public\YouTube\AC DC Thunderstruck.mp4";
			conf.TargetPath = @"c:\Playlists";

			m3us.Conf.Flatten = false;
			m3us.Conf.RemoveDrives = true;

			m3us.TranslateSourcePath2TargetPath(m3u);
			// Source, target and output playlist c:\temp\playlist all sit on C:, so the playlist
			// entry climbs two levels (playlist, temp) to C:\ and descends into Playlists;
			// TargetPath keeps the absolute form.
			StringAssert.AreEqualIgnoringCase(@"..\..\Playlists\Archive public\YouTube\AC DC Thunderstruck.mp4", m3u.TargetPlaylistName);
			StringAssert.AreEqualIgnoringCase(@"C:\Playlists\Archive public\YouTube\AC DC Thunderstruck.mp4", m3u.TargetPath);
		}

		[Test]
		[Category("Nondestructive")]
		public void Flatten_false__RemoveDrives__OnDifferentdrives()
		{
			m3u.MP3UFilename = @"C:\Archive public\YouTube\AC DC Thunderstruck.mp4";
			conf.TargetPath = @"M:\Playlists";

			m3us.Conf.Flatten = false;
			m3us.Conf.RemoveDrives = true;

			m3us.TranslateSourcePath2TargetPath(m3u);
			// Target M: and playlist folder C: lie on different drives, so no relative path is
			// possible and TargetPlaylistName stays absolute.
			StringAssert.AreEqualIgnoringCase(@"M:\Playlists\Archive public\YouTube\AC DC Thunderstruck.mp4", m3u.TargetPlaylistName);
			StringAssert.AreEqualIgnoringCase(@"M:\Playlists\Archive public\YouTube\AC DC Thunderstruck.mp4", m3u.TargetPath);
		}

		[Test]
		[Category("Nondestructive")]
		public void OnDifferentdrives_OnlyRewritePlaylist()
		{
			m3u.MP3UFilename = @"C:\Archive public\YouTube\AC DC Thunderstruck.mp4";
			conf.TargetPath = @"M:\Playlists";
			conf.OnlyRewritePlaylist = true;

			m3us.TranslateSourcePath2TargetPath(m3u);
			// With OnlyRewritePlaylist no copy target is set, so TargetPath is null and the entry
			// points back at the source file, two levels up from c:\temp\playlist.
			StringAssert.AreEqualIgnoringCase(@"..\..\Archive public\YouTube\AC DC Thunderstruck.mp4", m3u.TargetPlaylistName);
			StringAssert.AreEqualIgnoringCase(null, m3u.TargetPath);
		}

		[Test]
		[Category("Nondestructive")]
		public void MP3UFilenameUNC()
		{
			m3u.MP3UFilename = @"\\pelrotro\C\AC DC Thunderstruck.mp4";
			conf.TargetPath = @"M:\Playlists";
			m3us.TranslateSourcePath2TargetPath(m3u);
			// A UNC source is written to the playlist unchanged and gets no TargetPath.
			StringAssert.AreEqualIgnoringCase(@"\\pelrotro\C\AC DC Thunderstruck.mp4", m3u.TargetPlaylistName);
			StringAssert.AreEqualIgnoringCase(null, m3u.TargetPath);
		}

		[Test]
		[Category("Nondestructive")]
		public void MP3UFilenameUNCAdmin()
		{
			m3u.MP3UFilename = @"\\pelrotro\C$\AC DC Thunderstruck.mp4";
			conf.TargetPath = @"M:\Playlists";
			m3us.TranslateSourcePath2TargetPath(m3u);
			// Administrative shares such as C$ are handled the same way as plain UNC shares.
			StringAssert.AreEqualIgnoringCase(@"\\pelrotro\C$\AC DC Thunderstruck.mp4", m3u.TargetPlaylistName);
			StringAssert.AreEqualIgnoringCase(null, m3u.TargetPath);
		}

		[Test]
		[Category("Nondestructive")]
		public void OnDifferentdrives()
		{
			m3u.MP3UFilename = @"C:\Archive public\YouTube\AC DC Thunderstruck.mp4";
			conf.TargetPath = @"M:\Playlists";

			m3us.TranslateSourcePath2TargetPath(m3u);
			// With no flags changed the result is flattened, and differing drives keep it
			// absolute.
			StringAssert.AreEqualIgnoringCase(@"M:\Playlists\AC DC Thunderstruck.mp4", m3u.TargetPlaylistName);
			StringAssert.AreEqualIgnoringCase(@"M:\Playlists\AC DC Thunderstruck.mp4", m3u.TargetPath);
		}

		[Test]
		[Category("Nondestructive")]
		public void Flatten_false__OnSamedrive()
		{
			m3u.MP3UFilename = @"C:\Archive public\YouTube\AC DC Thunderstruck.mp4";
			conf.TargetPath = @"c:\Playlists";
			conf.MP3UFilenameOut = @"c:\temp\playlist\gothic.m3u8";
			m3us.Conf.Flatten = false;

			// zeigen m3u.MP3UFilename  mit m3us.Conf.MP3UFilenameOut
			m3us.TranslateSourcePath2TargetPath(m3u);
			// Flatten off keeps the C folder; the relative entry again climbs out of
			// c:\temp\playlist to C:\ first.
			StringAssert.AreEqualIgnoringCase(@"..\..\Playlists\C\Archive public\YouTube\AC DC Thunderstruck.mp4", m3u.TargetPlaylistName);
			StringAssert.AreEqualIgnoringCase(@"C:\Playlists\C\Archive public\YouTube\AC DC Thunderstruck.mp4", m3u.TargetPath);
		}

		[Test]
		[Category("Nondestructive")]
		public void Flatten_false__InSameDirectory()
		{
			m3u.MP3UFilename = @"C:\Archive public\YouTube\AC DC Thunderstruck.mp4";
			conf.TargetPath = @"c:\Playlists";
			conf.MP3UFilenameOut = @"c:\playlists\gothic.m3u8";
			m3us.Conf.Flatten = false;

			// zeigen m3u.MP3UFilename  mit m3us.Conf.MP3UFilenameOut
			m3us.TranslateSourcePath2TargetPath(m3u);
			// The output playlist sits in the target folder itself, so the entry starts with .\
			// instead of climbing up; Playlists and playlists match because comparisons ignore
			// case.
			StringAssert.AreEqualIgnoringCase(@".\C\Archive public\YouTube\AC DC Thunderstruck.mp4", m3u.TargetPlaylistName);
			StringAssert.AreEqualIgnoringCase(@"C:\Playlists\C\Archive public\YouTube\AC DC Thunderstruck.mp4", m3u.TargetPath);
		}

		[Test]
		[Category("Nondestructive")]
		public void InSameDirectory()
		{
			m3u.MP3UFilename = @"C:\Archive public\YouTube\AC DC Thunderstruck.mp4";
			conf.TargetPath = @"c:\Playlists";
			conf.MP3UFilenameOut = @"c:\playlists\gothic.m3u8";

			// zeigen m3u.MP3UFilename  mit m3us.Conf.MP3UFilenameOut
			m3us.TranslateSourcePath2TargetPath(m3u);
			StringAssert.AreEqualIgnoringCase(@".\AC DC Thunderstruck.mp4", m3u.TargetPlaylistName);
			StringAssert.AreEqualIgnoringCase(@"C:\playlists\AC DC Thunderstruck.mp4", m3u.TargetPath);
		}

		[Test]
		[Category("Nondestructive")]
		public void InSameDirectory__RelativeMP3UFilename()
		{
			m3u.MP3UFilename = @"..\Archive public\YouTube\AC DC Thunderstruck.mp4";
			conf.TargetPath = @"c:\Playlists";
			conf.MP3UFilenameOut = @"c:\playlists\gothic.m3u8";

			// zeigen m3u.MP3UFilename  mit m3us.Conf.MP3UFilenameOut
			m3us.TranslateSourcePath2TargetPath(m3u);
			// A relative source gives the same result as an absolute one here, since flattening
			// keeps only the file name.
			StringAssert.AreEqualIgnoringCase(@".\AC DC Thunderstruck.mp4", m3u.TargetPlaylistName);
			StringAssert.AreEqualIgnoringCase(@"C:\playlists\AC DC Thunderstruck.mp4", m3u.TargetPath);
		}

		[Test]
		[Category("Nondestructive")]
		public void InSameDirectory__RelativeTargetPath()
		{
			m3u.MP3UFilename = @"C:\Archive public\YouTube\AC DC Thunderstruck.mp4";
			conf.TargetPath = @".";
			conf.MP3UFilenameOut = @"c:\playlists\gothic.m3u8";

			// zeigen m3u.MP3UFilename  mit m3us.Conf.MP3UFilenameOut
			m3us.TranslateSourcePath2TargetPath(m3u);
			StringAssert.AreEqualIgnoringCase(@".\AC DC Thunderstruck.mp4", m3u.TargetPlaylistName);
			// A relative TargetPath of . stays relative: TargetPath becomes .\AC DC
			// Thunderstruck.mp4 rather than being resolved against any folder.
			StringAssert.AreEqualIgnoringCase(@".\AC DC Thunderstruck.mp4", m3u.TargetPath);
		}

		[Test]
		[Category("Nondestructive")]
		public void InSameDirectory__RelativeTargetPath__Flatten_false()
		{
			m3u.MP3UFilename = @"C:\Archive public\YouTube\AC DC Thunderstruck.mp4";
			conf.TargetPath = @".";
			conf.MP3UFilenameOut = @"c:\playlists\gothic.m3u8";
			conf.Flatten = false;

			// zeigen m3u.MP3UFilename  mit m3us.Conf.MP3UFilenameOut
			m3us.TranslateSourcePath2TargetPath(m3u);
			// The unflattened tree with its C folder is also placed under . in both results.
			StringAssert.AreEqualIgnoringCase(@".\C\Archive public\YouTube\AC DC Thunderstruck.mp4", m3u.TargetPlaylistName);
			StringAssert.AreEqualIgnoringCase(@".\C\Archive public\YouTube\AC DC Thunderstruck.mp4", m3u.TargetPath);
		}
		
	}
}
