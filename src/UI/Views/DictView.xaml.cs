/*
 * Code-behind that passes selected text to its DictViewModel so the view model loads dictionary
 * data.
 */
using System.Windows.Controls;
using DorvaTra.UI.ViewModels;

namespace DorvaTra.UI.Views
{
    /// <summary>
    /// Interaction logic for DictView.xaml
    /// </summary>
    public partial class DictView: UserControl
    {
        public DictView()
        {
            InitializeComponent();
        }

        public async void LoadData(string selectedText)
        {
            // Does nothing unless the DataContext is a DictViewModel; being async void, callers
            // cannot await its completion.
            if(this.DataContext is DictViewModel viewModel) {
                await viewModel.LoadData(selectedText);
            }
        }
    }
}
