using System.Windows;

namespace M3U_Copy.UI
{
    /// <summary>
    /// The help window in German, opened by HelpCommand when the language is German.
    /// </summary>
    public partial class HelpDE : Window
    {
        public HelpDE()
        {
            InitializeComponent();
        }
    }
}
