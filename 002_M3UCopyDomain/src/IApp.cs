/*
 * Declares the application services the domain relies on: culture switching, typed string-keyed
 * settings with explicit saving, and the shared M3Us view model.
 */
namespace M3U_Copy.Domain
{
    public interface IApp
    {
        void SwitchLanguage(string culture);
        void SaveSettings();
        string GetStringSetting(string key);
        void SetStringSetting(string key, string value);
        bool GetBoolSetting(string key);
        void SetBoolSetting(string key, bool value);
        bool? GetBoolNSetting(string key);
        void SetBoolNSetting(string key, bool? value);
        M3Us ViewModel { get; set; }
    }
}
