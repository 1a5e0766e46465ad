using System;
using System.IO;
using log4net;
using log4net.Config;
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
	public class SharesTests 
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Share paths are built for the local machine name, so the expected UNC strings change
		/// with the host running the tests.
		/// </summary>
		private string hostname = Environment.MachineName;
		protected SharesBase shares;

		[TestFixtureSetUp]
		public void TestFixtureSetup()
		{
			XmlConfigurator.Configure(new System.IO.FileInfo(Environment.CurrentDirectory + @"\M3U-Copy.Domain.dll.config"));
			// Loaded once per fixture; the tests only read the share list and never change it.
			shares = new SharesTest();
			shares.Load();
		}

		[Test]
		[Category("Nondestructive")]
		public void UncToPath__Projects()
		{

			// Null from UncToPath is turned into "" so a missing mapping fails on the string
			// compare instead of on null.
			String path = shares.UncToPath(@"\\" + hostname + @"\projects\wi.txt") ?? "";
			StringAssert.AreEqualIgnoringCase(@"c:\projects\wi.txt", path);
		}

		[Test]
		[Category("Nondestructive")]
		public void UncToPath__Projects__SubDir()
		{

			String path = shares.UncToPath(@"\\" + hostname + @"\projects\test\wi.txt") ?? "";
			StringAssert.AreEqualIgnoringCase(@"c:\projects\test\wi.txt", path);
		}

		[Test]
		[Category("Nondestructive")]
		public void UncToPath__Drive()
		{
			String path = shares.UncToPath(@"\\" + hostname + @"\C\wi.txt") ?? "";
			// A share named C is expected to map to the root of drive C:.
			StringAssert.AreEqualIgnoringCase(@"c:\wi.txt", path);
		}

		[Test]
		[Category("Nondestructive")]
		public void UncToPathAdmin()
		{
			String path = shares.UncToPathAdmin(@"\\" + hostname + @"\C$\wi.txt") ?? "";
			StringAssert.AreEqualIgnoringCase(@"c:\wi.txt", path);
		}

		[Test]
		[Category("Nondestructive")]
		public void UncToPathAdmin__NoMatch()
		{
			String path = shares.UncToPathAdmin(@"\\" + hostname + @"\X$\wi.txt") ?? "";
			// No X$ admin share is known, so the result is null, shown here as "".
			StringAssert.AreEqualIgnoringCase(@"", path);
		}

		[Test]
		[Category("Nondestructive")]
		public void UncToPathAdmin__NoMatch2()
		{
			String path = shares.UncToPathAdmin(@"\\" + hostname + @"\C\wi.txt") ?? "";
			// UncToPathAdmin only handles admin shares ending in $; a plain share name like C
			// gives no match.
			StringAssert.AreEqualIgnoringCase(@"", path);
		}

		[Test]
		[Category("Nondestructive")]
		public void PathToUnc__Drive()
		{
			String path = shares.PathToUnc(@"C:\wi.txt") ?? "";
			StringAssert.AreEqualIgnoringCase(@"\\" + hostname + @"\C\wi.txt", path);
		}

		[Test]
		[Category("Nondestructive")]
		public void PathToUnc__Projects()
		{
			String path = shares.PathToUnc(@"C:\projects\wi.txt") ?? "";
			// The more specific projects share wins over the C drive share for paths below
			// C:\projects.
			StringAssert.AreEqualIgnoringCase(@"\\" + hostname + @"\projects\wi.txt", path);
		}

		[Test]
		[Category("Nondestructive")]
		public void PathToUnc__Projects__SubDir()
		{
			String path = shares.PathToUnc(@"C:\projects\dir\wi.txt") ?? "";
			StringAssert.AreEqualIgnoringCase(@"\\" + hostname + @"\projects\dir\wi.txt", path);
		}

		[Test]
		[Category("Nondestructive")]
		public void PathToUncAdmin__Drive__NoMatch()
		{
			String path = shares.PathToUncAdmin(@"X:\wi.txt") ?? "";
			StringAssert.AreEqualIgnoringCase(@"", path);
		}

		[Test]
		[Category("Nondestructive")]
		public void PathToUncAdmin__Drive()
		{
			String path = shares.PathToUncAdmin(@"M:\wi.txt") ?? "";
			// Admin UNC is built from the drive letter plus $, here M$.
			StringAssert.AreEqualIgnoringCase(@"\\" + hostname + @"\M$\wi.txt", path);
		}

		[Test]
		[Category("Nondestructive")]
		public void PathToUncAdmin__SubDir()
		{
			String path = shares.PathToUncAdmin(@"M:\projects\wi.txt") ?? "";
			StringAssert.AreEqualIgnoringCase(@"\\" + hostname + @"\M$\projects\wi.txt", path);
		}


	}
}
