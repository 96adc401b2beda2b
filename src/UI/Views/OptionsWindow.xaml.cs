/*
 * Sets up the options window so it shows no minimize or maximize buttons and closes itself when
 * its view model raises OnClose.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DorvaTra.UI.ViewModels;
using static DorvaTra.UI.ViewModels.OptionWindowViewModel;

namespace DorvaTra.UI.Views
{
    /// <summary>
    /// Interaction logic for OptionsWindow.xaml
    /// </summary>
    public partial class OptionsWindow : Window
    {
        /// <summary>
        /// GWL_STYLE is the Win32 index of the window style, and the two masks are the standard
        /// maximize-box and minimize-box style bits.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;

        public OptionsWindow()
        {
            InitializeComponent();
            this.Loaded += OptionsWindow_Loaded;
        }

        private void OptionsWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Done in Loaded because the native window handle exists by then; the two bits are
            // cleared and the style is written back.
            IntPtr handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            int style = WindowHelper.GetWindowLong(handle, GWL_STYLE);
            style &= ~(WS_MINIMIZEBOX | WS_MAXIMIZEBOX);
            WindowHelper.SetWindowLong(handle, GWL_STYLE, style);
            // The DataContext must be an OptionWindowViewModel by this point, or the subscription
            // fails with a null reference.
            var viewModel = this.DataContext as OptionWindowViewModel;
            viewModel.OnClose += OptionsWindow_OnClose;
        }

        private void OptionsWindow_OnClose()
        {
            this.Close();
        }
    }
}
