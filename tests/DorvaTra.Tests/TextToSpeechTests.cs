/*
 * xUnit tests that drive the text-to-speech ribbon through TestHost and check the shared Reader
 * state. The first test checks that the start button cycles through read, pause and resume, and
 * that stop replaces the speech. The second test checks that a chosen voice reads a short text to
 * the end, and that Refresh clears the choice.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace DorvaTra.Tests
{
    public class TextToSpeechTests
    {
        /// <summary>
        /// Compares icons by their top-left pixel rather than by reference.
        /// </summary>
        static Color Pixel(Image image) => ((Bitmap)image).GetPixel(0, 0);

        [Fact]
        public void ReadingTheSelectionPausesResumesAndStops()
        {
            // The 400 copies of the sentence keep reading in progress through the pause, resume
            // and stop clicks below.
            var ribbon = TestHost.Load(string.Join(" ", Enumerable.Repeat("The quick brown fox jumps over the lazy dog.", 400)));
            var start = TestHost.Control("BtStartReading");
            var stop = TestHost.Control("BtStopReading");
            var voices = TestHost.Control("DmSelectVoice");
            // Extends the selection to the end of the document, so the whole text is read.
            TestHost.App.Selection.End = TestHost.App.ActiveDocument.Content.End;
            Assert.Equal(Pixel(Properties.Resources.TTS), Pixel(ribbon.BtStartReading_GetImage(start)));
            Assert.False(ribbon.BtStopReading_GetEnabled(stop));

            ribbon.BtStartReading_Click(start);
            Assert.Equal(Pixel(Properties.Resources.Pause), Pixel(ribbon.BtStartReading_GetImage(start)));
            Assert.True(ribbon.BtStopReading_GetEnabled(stop));
            Assert.False(ribbon.DmSelectVoice_GetEnabled(voices));

            // A second click on the same button pauses, and a third resumes.
            ribbon.BtStartReading_Click(start);
            Assert.True(Reader.CanBeResumed);
            Assert.Equal(Pixel(Properties.Resources.Play), Pixel(ribbon.BtStartReading_GetImage(start)));
            ribbon.BtStartReading_Click(start);
            Assert.True(Reader.CanBePaused);

            // Keeps the current Speech so the test can show that stopping replaces it with a new
            // instance.
            var speech = Reader.Speech;
            ribbon.BtStopReading_Click(stop);
            Assert.NotSame(speech, Reader.Speech);
            Assert.False(ribbon.BtStopReading_GetEnabled(stop));
            Assert.True(ribbon.DmSelectVoice_GetEnabled(voices));
            Assert.Equal(Pixel(Properties.Resources.TTS), Pixel(ribbon.BtStartReading_GetImage(start)));
        }

        [Fact]
        public void ChosenVoiceReadsToTheEndAndRefreshClearsIt()
        {
            var ribbon = TestHost.Load("Hello there.");
            var menu = TestHost.Control("DmSelectVoice");
            var items = XElement.Parse(ribbon.DmSelectVoice_GetContent(menu)).Elements().ToList();
            // The menu holds one item per voice plus two more.
            Assert.Equal(Reader.Voices.Count + 2, items.Count);
            Assert.Equal(Reader.VoiceLables.Count, Reader.Voices.Count);

            ribbon.DmSelectVoice_Click(TestHost.Control("DmSelectVoice_item_1", "en-us"));
            Assert.Equal("en-us", ribbon.DmSelectVoice_GetLabel(menu));
            // An end of 12 covers all of "Hello there.", which is 12 characters.
            TestHost.App.Selection.End = 12;
            ribbon.BtStartReading_Click(TestHost.Control("BtStartReading"));
            // Waits until reading stops by itself and the stop button has been invalidated at
            // least twice.
            Assert.True(TestHost.Until(() => !Reader.CanBeStopped && TestHost.Invalidated().Count(c => c == "BtStopReading") >= 2));
            // An output file larger than 1000 bytes shows that audio was written.
            Assert.True(new FileInfo(Reader.Speech.OutputFile).Length > 1000);

            // Refresh must reset the active voice and the label but leave the number of voices
            // unchanged.
            int count = Reader.Voices.Count;
            ribbon.DmSelectVoice_Click(TestHost.Control("DmSelectVoice_item_99", "Refresh"));
            Assert.Equal("", Reader.ActiveVoice);
            Assert.Equal("Select a Voice", ribbon.DmSelectVoice_GetLabel(menu));
            Assert.Equal(count, Reader.Voices.Count);
        }
    }
}
