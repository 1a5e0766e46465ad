/*
 * Rereads the playlist through the shared M3Us instance. Execute first moves keyboard focus to the
 * element passed as parameter and straight back, holding Loading true meanwhile, then restores
 * Loading and calls ReadPlaylistAsync(false). CanExecute turns the command off while the view
 * model is busy or the configuration has validation errors. RequerySuggested drives the
 * re-evaluation of CanExecute.
 */
using log4net;
using M3U_Copy.Domain;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace M3U_Copy.UI
{
    public class ReadPlaylistCommand : ICommand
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
                    instance = new ReadPlaylistCommand();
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
            MainWindow main_window = (MainWindow)(Application.Current.MainWindow);
            IInputElement focus = FocusManager.GetFocusedElement(main_window);
            bool loading = M3Us.Instance.Loading;

            // PlaylistLines_ListView is the focused Control, when the User hits <Enter> in the TextBox.
            // Call ReadPlaylistAsync to prevent a call before changing the focus to SkippedFiles_ListView.
            M3Us.Instance.Loading = true;
            // The parameter must be an IInputElement, or the cast throws.
            FocusManager.SetFocusedElement(main_window, (IInputElement)parameter);
            FocusManager.SetFocusedElement(main_window, focus);
            M3Us.Instance.Loading = loading;

            // Execute does not wait on the result of ReadPlaylistAsync.
            M3Us.Instance.ReadPlaylistAsync(false);
        }

        public bool CanExecute(object sender)
        {
            if (((IApp)App.Current).ViewModel.IsBusy)
            {
                return false;
            }
            else if (M3Us.Instance.Conf.HasErrors == true)
            {
                return false;
            }

            return true;
        }
    }
}
