/*
 * Holds the text and icon string for a message box view. The constructor assigns through the
 * properties, so both raise change notifications from the start.
 */
namespace DorvaTra.UI.ViewModels
{
    class TorrivioMessageBoxViewModel : ViewModelBase
    {
        private string messageContent;
        private string messageIcon;

        public TorrivioMessageBoxViewModel(string messageContent, string messageIcon)
        {
            MessageContent = messageContent;
            MessageIcon = messageIcon;
        }
        public string MessageContent { get => messageContent; set { messageContent = value; OnPropertyChanged("MessageContent"); } }
        public string MessageIcon { get => messageIcon; set { messageIcon = value; OnPropertyChanged("MessageIcon"); } }
    }
}
