/*
 * Handles the RemoveDrives check box. Checking it switches off OnlyRewritePlaylist and Flatten,
 * with Loading held true during the change and restored after it. Whether or not the box is
 * checked, the playlist is then reread unless a load is already in progress. CanExecute disables
 * the command while M3Us.Instance reports busy.
 */
using log4net;
using M3U_Copy.Domain;
using System;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;

namespace M3U_Copy.UI
{
    public class RemoveDrivesCommand : ICommand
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
                    instance = new RemoveDrivesCommand();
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
            // A null parameter does nothing; a non-CheckBox value makes the cast throw.
            if (parameter == null)
                return;

            CheckBox chk_box = (CheckBox)parameter;

            // An indeterminate (null) IsChecked counts as unchecked, so the other options stay as
            // they are.
            if (chk_box.IsChecked == true)
            {
                var m3u_conf = M3U_Copy.Domain.M3Us.Instance.Conf;
                var loading = M3U_Copy.Domain.M3Us.Instance.Loading;

                M3U_Copy.Domain.M3Us.Instance.Loading = true;
                m3u_conf.OnlyRewritePlaylist = false;
                m3u_conf.Flatten = false;
                M3U_Copy.Domain.M3Us.Instance.Loading = loading;
            }

            // Tested after the restore, so a load already in progress suppresses this read.
            if (M3U_Copy.Domain.M3Us.Instance.Loading == false)
            {
                M3U_Copy.Domain.M3Us.Instance.ReadPlaylistAsync(false);
            }
        }

        public bool CanExecute(object sender)
        {
            if (M3U_Copy.Domain.M3Us.Instance.IsBusy)
            {
                return false;
            }

            return true;
        }
    }
}
