using System.Windows;
using DorvaTra.Utility;

namespace DorvaTra.UI.Views
{
    public partial class LicenseExpiredMessagebox : Window
    {
        public LicenseExpiredMessagebox()
        {
            InitializeComponent();
        }

        private void btnNameClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The target address comes from the hyperlink's NavigateUri in XAML and is handed to
        /// TorrivioUtility.BrowseItem.
        /// </summary>
        private void hyperlinkpage_Click(object sender, RoutedEventArgs e)
        {
            TorrivioUtility.BrowseItem(hyperlinkpage.NavigateUri.ToString());
        }

        private void hyperlinkMain_Click(object sender, RoutedEventArgs e)
        {
            TorrivioUtility.BrowseItem(hyperlinkMain.NavigateUri.ToString());
        }
    }
}
