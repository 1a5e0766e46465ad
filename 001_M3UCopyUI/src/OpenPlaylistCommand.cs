/*
 * Passes the output playlist path to Process.Start so the shell opens it with the program
 * associated with its file type, or shows an error box when the file does not exist. CanExecute
 * disables the command only while the view model is busy and does not consult the configuration's
 * errors.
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
    public class OpenPlaylistCommand : ICommand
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
                    instance = new OpenPlaylistCommand();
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
            // A null or empty path makes File.Exists return false, which leads to the message box.
            if (File.Exists(M3Us.Instance.Conf.MP3UFilenameOut))
            {
                Process.Start(M3Us.Instance.Conf.MP3UFilenameOut);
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

            // Validation errors are not checked here; a missing file is handled in Execute
            // instead.
            return true;
        }
    }
}
