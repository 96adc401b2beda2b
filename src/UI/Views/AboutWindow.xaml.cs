/*
 * Code-behind for the About window that only loads its markup and closes on the close button.
 */
using System.Windows;

namespace DorvaTra.UI.Views
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
