/*
 * Code-behind for the spinner control; it only loads the control's markup.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DorvaTra.UI.Views
{
    public partial class UserControlSpinner : UserControl
    {
        public UserControlSpinner()
        {
            InitializeComponent();
        }
    }
}
