/*
 * Serves as the WPF application object: it publishes itself through the static Instance, holds the
 * English and German resource dictionaries, and gives typed access to the user settings through
 * the IApp methods. At startup it keeps the first merged dictionary as the English one and then
 * applies the saved Language setting. On exit it saves all settings. SwitchLanguage sets the UI
 * culture of the calling thread and swaps the merged dictionary at index 0.
 */
using log4net;
using M3U_Copy.Domain;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace M3U_Copy.UI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, IApp
    {
        static readonly ILog log = LogManager.GetLogger
          (MethodBase.GetCurrentMethod().DeclaringType);

        public static App Instance;

        public ResourceDictionary Resources_en;
        public ResourceDictionary Resources_de;

        public App()
        {
            Instance = this;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            log.Info("M3U-Copy is starting.");
            // Must run before SwitchLanguage, which removes index 0; otherwise the English
            // dictionary would be lost.
            Resources_en = Resources.MergedDictionaries[0];

            // Get the language from settings.
            SwitchLanguage(M3U_Copy.UI.Properties.Settings.Default.Language);
        }

        public void SaveSettings()
        {
            M3U_Copy.UI.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// The casts throw if the stored value has another type, so each key must be read with the
        /// getter that matches its setting type.
        /// </summary>
        public string GetStringSetting(string key) { return (string)M3U_Copy.UI.Properties.Settings.Default[key]; }
        public void SetStringSetting(string key, string value) { M3U_Copy.UI.Properties.Settings.Default[key] = value; }

        public bool GetBoolSetting(string key) { return (bool)M3U_Copy.UI.Properties.Settings.Default[key]; }
        public void SetBoolSetting(string key, bool value) { M3U_Copy.UI.Properties.Settings.Default[key] = value; }

        public bool? GetBoolNSetting(string key) { return (bool?)M3U_Copy.UI.Properties.Settings.Default[key]; }
        public void SetBoolNSetting(string key, bool? value) { M3U_Copy.UI.Properties.Settings.Default[key] = value; }

        public void SwitchLanguage(string culture)
        {
            // Any other value, null included, selects English.
            if (culture == "de")
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("de-DE");

                if (Resources_de == null)
                {
                    string dict_de_path = OS.AssemblyDirectory + @"\Resources.de.xaml";

                    Resources_de = new ResourceDictionary();
                    Resources_de.Source = new Uri(dict_de_path);
                }

                // With one merged dictionary present, the new one is appended at index 1 and
                // becomes index 0 once the old one is removed.
                Resources.MergedDictionaries.Add(Resources_de);
                Resources.MergedDictionaries.RemoveAt(0);
            }
            else
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");

                Resources.MergedDictionaries.Add(Resources_en);
                Resources.MergedDictionaries.RemoveAt(0);
            }
        }

        public M3Us ViewModel { get; set; }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            SaveSettings();
        }
    }
}
