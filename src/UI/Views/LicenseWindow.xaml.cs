/*
 * Code-behind for the license window that only loads its markup and closes the window when the
 * close button is clicked.
 */
using System.Windows;
using System.Windows.Threading;
using DorvaTra.Common;
using DorvaTra.UI.ViewModels;
using DorvaTra.Utility;

namespace DorvaTra.UI.Views
{
    public partial class LicenseWindow : Window
    {
        public LicenseWindow()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
