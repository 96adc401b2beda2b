/*
 * Code-behind for a simple message window that closes when OK is clicked.
 */
using System.Windows;

namespace DorvaTra.UI.Views
{
    public partial class TorrivioMessageBox : Window
    {
        public TorrivioMessageBox()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
