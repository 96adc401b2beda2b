namespace DorvaTra.UI.ViewModels
{
    /// <summary>
    /// Zoom and colours shared by the views. SliderValue is the zoom in percent.
    /// </summary>
    public class CommonViewModel : ViewModelBase
    {
        private double zoom;
        private int sliderValue;
        private string backgroundColor;
        private string forGroundColor;

        public double Zoom { get => zoom; set { zoom = value; OnPropertyChanged("Zoom"); } }
        public int SliderValue { get => sliderValue; set { sliderValue = value; Zoom = value / 100.0; OnPropertyChanged("SliderValue"); } }
        public string BackgroundColor { get => backgroundColor; set { backgroundColor = value; OnPropertyChanged("BackgroundColor"); } }
        public string ForGroundColor { get => forGroundColor; set { forGroundColor = value; OnPropertyChanged("ForGroundColor"); } }
    }
}
