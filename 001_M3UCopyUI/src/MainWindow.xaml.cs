using M3U_Copy.Domain;
using System.Windows;
using DomainResources = M3U_Copy.Domain.Properties.Resources;

namespace M3U_Copy.UI
{
    /// <summary>
    /// The view: creates and joins Configuration, M3Us and Shares, and shows the playlist entries
    /// in PlaylistLines_ListView for the domain through IView.
    /// </summary>
    public partial class MainWindow : Window, IView
    {
        private readonly Configuration configuration;
        private readonly M3Us viewModel;

        public MainWindow()
        {
            // The view model is set before the controls exist, because every command's
            // CanExecute reads it as soon as a control gets its command.
            configuration = new Configuration();
            viewModel = new M3Us(configuration, this);
            configuration.ViewModel = viewModel;
            viewModel.Shares = new Shares();
            ((IApp)Application.Current).ViewModel = viewModel;

            InitializeComponent();
            DataContext = viewModel;

            // While ApplicationStarting is true the unchanged value runs through the setter, so
            // the saved playlist is validated and read at once.
            configuration.MP3UFilename = configuration.MP3UFilename;
            viewModel.ApplicationStarting = false;
        }

        public void SelectGridIndex(int index)
        {
            PlaylistLines_ListView.SelectedIndex = index;
        }

        public void SelectGridEntry(M3U entry)
        {
            PlaylistLines_ListView.SelectedItem = entry;
        }

        public void ScrollGridIntoView(M3U m3U)
        {
            PlaylistLines_ListView.ScrollIntoView(m3U);
        }

        public M3U SelectedGridEntry()
        {
            return PlaylistLines_ListView.SelectedItem as M3U;
        }

        private void BrowsePlaylist_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Title = DomainResources.OpenFileDialogTitle;
            dialog.Filter = DomainResources.OpenFileDialogFilter;
            dialog.FileName = configuration.MP3UFilename;

            if (dialog.ShowDialog(this) == true)
            {
                configuration.MP3UFilename = dialog.FileName;
            }
        }

        private void BrowseTarget_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = DomainResources.FolderBrowserDialogDescription;
                dialog.SelectedPath = configuration.TargetPath;

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    configuration.TargetPath = dialog.SelectedPath;
                }
            }
        }

        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            viewModel.CopyAsyncStop();
        }
    }
}
