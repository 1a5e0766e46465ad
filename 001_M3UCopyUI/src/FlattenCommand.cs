/*
 * Handles the Flatten check box. When it turns checked, OnlyRewritePlaylist and RemoveDrives are
 * switched off while Loading is held true, and Loading is then restored. Whether the box is
 * checked or unchecked, the playlist is reread afterwards, unless Loading shows that a load is
 * already in progress. CanExecute disables the command while the view model is busy.
 */
using log4net;
using M3U_Copy.Domain;
using System;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;

namespace M3U_Copy.UI
{
    public class FlattenCommand : ICommand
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
                    instance = new FlattenCommand();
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
            // Null means no check box was bound and nothing happens; any other non-CheckBox type
            // makes the cast throw.
            if (parameter == null)
                return;

            CheckBox chk_box = (CheckBox)parameter;

            // IsChecked is a bool?, so an indeterminate state is handled like unchecked.
            if (chk_box.IsChecked == true)
            {
                var m3u_conf = M3U_Copy.Domain.M3Us.Instance.Conf;
                var loading = M3U_Copy.Domain.M3Us.Instance.Loading;

                M3U_Copy.Domain.M3Us.Instance.Loading = true;
                m3u_conf.OnlyRewritePlaylist = false;
                m3u_conf.RemoveDrives = false;
                M3U_Copy.Domain.M3Us.Instance.Loading = loading;
            }

            // Loading is tested after the restore, so a caller that was already loading gets no
            // second read.
            if (M3U_Copy.Domain.M3Us.Instance.Loading == false)
            {
                log.Debug("FlattenCommand is calling ReadPlaylistAsync.");
                M3U_Copy.Domain.M3Us.Instance.ReadPlaylistAsync(false);
            }
            else
            {
                log.Debug("FlattenCommand: someone is already loading the playlist. Do not call ReadPlaylistAsync.");
            }
        }

        public bool CanExecute(object sender)
        {
            if (((IApp)App.Current).ViewModel.IsBusy)
            {
                return false;
            }

            return true;
        }
    }
}
