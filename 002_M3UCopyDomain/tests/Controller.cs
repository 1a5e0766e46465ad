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
	public class Controller
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		[TestFixtureSetUp]
		public void TestFixtureSetup()
		{
			// Loads the log4net settings from the config file next to the test assembly; the
			// working directory must be the build output folder.
			XmlConfigurator.Configure(new System.IO.FileInfo(Environment.CurrentDirectory + @"\M3U-Copy.Domain.dll.config"));
			log.Info("Test TestFixtureSetup called.");
		}

		[Test]
		[Category("Nondestructive")]
		public void OSSupported()
		{

			// Fails on any OS version the domain code does not support.
			Assert.AreEqual(true, OS.OSSupported());
		}

		[Test]
		[Category("Nondestructive")]
		public void ResourceManagerTest()
		{
		}

	}
}
