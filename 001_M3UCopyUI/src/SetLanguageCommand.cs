/*
 * Switches the UI language between German and English from a toggle button or a menu item, picking
 * German when the control's Name ends with "_de" and English otherwise. Execute stores the choice
 * in the configuration, calls the application's SwitchLanguage, unchecks and enables the sibling
 * menu items, raises CanExecuteChanged and rereads the playlist unless a load is in progress.
 * CanExecute reads the current UI culture and disables the control whose name ends with that
 * culture's code, marking it checked, so the active language cannot be picked again.
 */
using log4net;
using M3U_Copy.Domain;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace M3U_Copy.UI
{
    public class SetLanguageCommand : ICommand
    {
        private static ICommand instance;

        public static ICommand Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SetLanguageCommand();
                }
                return instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// A plain event that only Execute raises; unlike the other commands, it is not hooked to
        /// RequerySuggested.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            if (parameter == null)
                return;

            ToggleButton toggleButton = null;
            MenuItem menuItem = null;
            IApp app = (IApp)(Application.Current);

            if (parameter is ToggleButton)
            {
                toggleButton = (ToggleButton)parameter;

                // Any name without the "_de" suffix selects English, so control names decide the
                // language.
                if (toggleButton.Name.EndsWith("_de") == true)
                {
                    M3Us.instance.Conf.Language = "de";
                    app.SwitchLanguage("de");
                }
                else
                {
                    M3Us.instance.Conf.Language = "en";
                    app.SwitchLanguage("en");
                }
            }
            else if (parameter is MenuItem)
            {
                menuItem = (MenuItem)parameter;

                if (menuItem.Name.EndsWith("_de") == true)
                {
                    M3Us.instance.Conf.Language = "de";
                    app.SwitchLanguage("de");
                }
                else
                {
                    M3Us.instance.Conf.Language = "en";
                    app.SwitchLanguage("en");
                }

                // Set all other menu items of this group to be not checked and enabled.
                foreach (MenuItem mi in ((MenuItem)(menuItem.Parent)).Items)
                {
                    // Every item under the parent MenuItem must itself be a MenuItem, or the
                    // foreach cast throws; siblings are told apart by Name.
                    if (mi.Name != menuItem.Name)
                    {
                        mi.IsChecked = false;
                        mi.IsEnabled = true;
                    }
                }
            }
            else
            {
                throw new ArgumentException("Wrong type in SetLanguageCommand.Execute: " + parameter.GetType().ToString());
            }

            // Raise CanExecuteChanged.
            if (this.CanExecuteChanged != null)
            {
                // Command sources listening here re-query CanExecute, which then disables the
                // control of the newly chosen language.
                this.CanExecuteChanged(null, new EventArgs());
            }

            if (M3Us.Instance.Loading == false)
            { 
                M3Us.Instance.ReadPlaylistAsync(false);
            }
        }

        public bool CanExecute(object sender)
        {
            if (sender == null)
            {
                // Called by RequerySuggested
                return true;
            }

            // Example: a UI culture of "de-DE" gives "de", so a control whose name ends in "_de"
            // is checked and disabled while the "_en" one stays enabled. The culture name needs at
            // least two characters.
            string culture = Thread.CurrentThread.CurrentUICulture.Name.Substring(0, 2);
            ToggleButton toggleButton = null;
            MenuItem menuItem = null;

            if (sender is ToggleButton)
            {
                toggleButton = (ToggleButton)sender;

                if (toggleButton.Name.EndsWith("_" + culture) == true)
                {
                    // Setting IsChecked here keeps the toggle in step with the culture even when
                    // the language came from elsewhere, such as the saved setting applied at
                    // startup.
                    toggleButton.IsChecked = true;

                    return false;
                }
                else
                {
                    return true;
                }
            }
            else if (sender is MenuItem)
            {
                menuItem = (MenuItem)sender;

                if (menuItem.Name.EndsWith("_" + culture) == true)
                {
                    menuItem.IsChecked = true;

                    // Set all other menu items of this group to be not checked.
                    foreach (MenuItem mi in ((MenuItem)(menuItem.Parent)).Items)
                    {
                        if (mi.Name != menuItem.Name)
                        {
                            mi.IsChecked = false;
                        }
                    }

                    // False disables the active item so the current language cannot be chosen
                    // again.
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // Only ToggleButton and MenuItem senders are accepted, the same types that Execute
                // accepts.
                throw new ArgumentException("Wrong type in SetLanguageCommand.CanExecute: " + sender.GetType().ToString());
            }
        }
    }
}
