/*
 * Opens a help window in the language held in the Language setting: German for "de", English for
 * any other value. CanExecute returns true unconditionally, so there is nothing to re-query.
 */
using log4net;
using M3U_Copy.Domain;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace M3U_Copy.UI
{
    public class HelpCommand : ICommand
    {
        static readonly ILog log = LogManager.GetLogger
          (MethodBase.GetCurrentMethod().DeclaringType);

        private static ICommand instance;

        public static ICommand Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new HelpCommand();
                }
                return instance;
            }
            set { instance = value; }
        }

        // Always enabled.
#pragma warning disable 67
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }
#pragma warning restore 67

        public void Execute(object parameter)
        {
            IApp app = (IApp)(Application.Current);
            // The language is read from the settings, not from the current UI culture.
            string language = app.GetStringSetting("Language");

            if (language == "de")
            {
                HelpDE wnd_help_de = new HelpDE();

                // Show is non-modal, so each run opens another window.
                wnd_help_de.Show();
            }
            else
            {
                Help wnd_help = new Help();

                wnd_help.Show();
            }
        }

        public bool CanExecute(object sender)
        {
            return true;
        }
    }
}
