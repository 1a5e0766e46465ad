/*
 * Opens the output playlist file in Notepad, or shows an error box when that file does not exist.
 * CanExecute keeps the command off while the view model is busy or while the configuration holds
 * an error entry for MP3UFilenameOut, and it is re-evaluated on RequerySuggested.
 */
using log4net;
using M3U_Copy.Domain;
using M3U_Copy.Domain.Properties;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace M3U_Copy.UI
{
    public class EditPlaylistCommand : ICommand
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
                    instance = new EditPlaylistCommand();
                }
                return instance;
            }
            set { instance = value; }
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            // File.Exists returns false for a null or empty path, so an unset file name also ends
            // in the message box rather than an exception.
            if (File.Exists(M3Us.Instance.Conf.MP3UFilenameOut))
            {
                Process.Start("notepad.exe ", M3Us.Instance.Conf.MP3UFilenameOut);
            }
            else
            {
                MessageBox.Show(Resources.MP3UFilenameOutDoesNotExist, Resources.MP3UFilenameOutDoesNotExistTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public bool CanExecute(object sender)
        {
            if (((IApp)App.Current).ViewModel.IsBusy)
            {
                return false;
            }
            else if (M3Us.Instance.Conf.GetErrors("MP3UFilenameOut") != null)
            {
                // Any non-null result from GetErrors, even an empty sequence, disables the
                // command.
                return false;
            }

            return true;
        }
    }
}
