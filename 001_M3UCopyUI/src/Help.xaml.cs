using System.Windows;

namespace M3U_Copy.UI
{
    /// <summary>
    /// The help window in English, opened by HelpCommand.
    /// </summary>
    public partial class Help : Window
    {
        public Help()
        {
            InitializeComponent();
        }
    }
}
