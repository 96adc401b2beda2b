/*
 * Drives two ribbon toggles against a loaded one-line document. The zoom ruler button's pressed
 * state and the visible FZoomRuler form are checked together. The dyslexic font button switches
 * the whole document to the configured font name, and a second click switches it back.
 */
using System.Linq;
using Xunit;

namespace DorvaTra.Tests
{
    public class ZoomAndFontTests
    {
        [Fact]
        public void ZoomRulerOpensAndClosesWithItsToggle()
        {
            var ribbon = TestHost.Load("Text.");
            var toggle = TestHost.Control("BtZoomRuler");
            ribbon.BtZoomRuler_Click(toggle, true);
            Assert.True(ribbon.BtZoomRuler_GetPressed(toggle));
            Assert.True(TestHost.Until(() => System.Windows.Forms.Application.OpenForms.OfType<FZoomRuler>().Any(f => f.Visible)));

            ribbon.BtZoomRuler_Click(toggle, false);
            Assert.False(ribbon.BtZoomRuler_GetPressed(toggle));
            // The form check polls with TestHost.Until instead of asserting at once, so the form
            // may close some time after the click returns.
            Assert.True(TestHost.Until(() => !System.Windows.Forms.Application.OpenForms.OfType<FZoomRuler>().Any()));
        }

        [Fact]
        public void DyslexicFontSwitchesTheDocumentAndBack()
        {
            var ribbon = TestHost.Load("Text.");
            Core.Setting.TorrivioFontName = "Dyslex";
            var document = TestHost.App.ActiveDocument;
            // The starting font is captured first, so the test can check that the second click
            // restores it.
            string own = document.Content.Font.Name;
            ribbon.ButtDyslexicFont_Click(TestHost.Control("ButtDyslexicFont"));
            Assert.Equal("Dyslex", document.Content.Font.Name);
            ribbon.ButtDyslexicFont_Click(TestHost.Control("ButtDyslexicFont"));
            Assert.Equal(own, document.Content.Font.Name);
        }
    }
}
