/*
 * Tests the settings saved by the add-in. A fresh folder gives the default zoom, colours and
 * disabled feature. Shutdown writes the settings file under that folder, and the next start reads
 * it back. A saved zoom factor outside the allowed range comes back as the default.
 */
using System.Drawing;
using System.IO;
using Xunit;

namespace DorvaTra.Tests
{
    public class StartTests
    {
        [Fact]
        public void FreshFolderGivesDefaultsAndShutdownSavesForTheNextStart()
        {
            string folder = TestHost.FreshSettings();
            TestHost.Load("Text.", freshSettings: false);
            Assert.Equal(1.2, Core.Setting.ZoomRulerFactor, 3);
            Assert.Equal(ColorTranslator.ToHtml(Color.White), Core.Setting.DefBackColor);
            Assert.False(Core.Setting.ACEnabled);

            Core.Setting.ACEnabled = true;
            Core.Setting.ZoomRulerFactor = 1.4;
            Core.Setting.DefBackColor = "#FFFF00";
            TestHost.AddIn.RaiseShutdown();
            // The settings file lies under the folder that FreshSettings set as XDG_CONFIG_HOME.
            Assert.True(File.Exists(Path.Combine(folder, "Torrivio Spelling Suite", "AddIn", "spxSetting.xml")));

            TestHost.Load("Text.", freshSettings: false);
            Assert.True(Core.Setting.ACEnabled);
            Assert.Equal(1.4, Core.Setting.ZoomRulerFactor, 3);
            Assert.Equal("#FFFF00", Core.Setting.DefBackColor);
        }

        /// <summary>
        /// 1.0 and 2.0 fall outside the accepted range and revert to 1.2; 1.5 is kept.
        /// </summary>
        [Theory]
        [InlineData(1.0, 1.2)]
        [InlineData(2.0, 1.2)]
        [InlineData(1.5, 1.5)]
        public void SavedZoomFactorOutsideTheRangeComesBackAsDefault(double saved, double expected)
        {
            TestHost.FreshSettings();
            // Core is started and stopped directly, without loading the add-in or a document.
            Core.Start();
            Core.Setting.ZoomRulerFactor = saved;
            Core.Shutdown();
            Core.Start();
            Assert.Equal(expected, Core.Setting.ZoomRulerFactor, 3);
        }
    }
}
