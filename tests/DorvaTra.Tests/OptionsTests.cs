/*
 * Tests the options window. OK must close it, apply the alert sound and keep the alert, zoom and
 * colours through a shutdown and a new start. The play command must be available only for a real
 * sound.
 */
using System.Linq;
using DorvaTra.Audible;
using DorvaTra.UI.ViewModels;
using Xunit;

namespace DorvaTra.Tests
{
    public class OptionsTests
    {
        [Fact]
        public void OkStoresAlertSoundZoomAndColoursForTheNextStart()
        {
            TestHost.Load("Text.");
            Core.Setting.ZoomRulerFactor = 1.3;
            var options = new OptionWindowViewModel();
            // The slider shows the zoom factor times 100: 1.3 gives 130.
            Assert.Equal(130, options.SliderValue);
            bool closed = false;
            options.OnClose += () => closed = true;
            options.SelectedSound = options.Sounds.First(s => s.TypeOfSound == TypeOfSound.Notify);
            options.EnableAudioAlert = true;
            options.SliderValue = 140;
            options.BackgroundColor = "#FFFF00";
            options.ForGroundColor = "#000080";
            options.OKCommand.Execute(null);
            Assert.True(closed);
            Assert.True(Alert.EnableAlert);
            Assert.Equal(TypeOfSound.Notify, Alert.SelectedSound.TypeOfSound);

            TestHost.AddIn.RaiseShutdown();
            // Cleared before the reload, so a true value afterwards can only come from the saved
            // settings.
            Alert.EnableAlert = false;
            // freshSettings false keeps the same settings folder, so the file saved at shutdown is
            // read back.
            TestHost.Load("Text.", freshSettings: false);
            Assert.True(Alert.EnableAlert);
            Assert.Equal(1.4, Core.Setting.ZoomRulerFactor, 3);
            Assert.Equal("#FFFF00", Core.Setting.DefBackColor);
            Assert.Equal("#000080", Core.Setting.DefForeColor);
            var reopened = new OptionWindowViewModel();
            Assert.True(reopened.EnableAudioAlert);
            Assert.Equal(TypeOfSound.Notify, reopened.SelectedSound.TypeOfSound);
            Assert.Equal(140, reopened.SliderValue);
            // Alert.EnableAlert is static, so it is reset to keep later tests from starting with
            // alerts on.
            Alert.EnableAlert = false;
        }

        [Fact]
        public void PlayAlertRunsForARealSoundOnly()
        {
            TestHost.Load("Text.");
            var options = new OptionWindowViewModel { SelectedSound = Alert.SoundsList[0] };
            // The test expects entry 0 of the sound list to be no playable sound, so the command
            // stays disabled.
            Assert.False(options.PlayAlertCommand.CanExecute(null));
            options.SelectedSound = Alert.SoundsList[1];
            Assert.True(options.PlayAlertCommand.CanExecute(null));
            options.PlayAlertCommand.Execute(null);
        }
    }
}
