/*
 * Tests the spelling report. Enabling the check must list each misspelt word once with a
 * suggestion, and disabling it must empty the list. Duplicate errors must collapse to one entry
 * with at most three suggestions. The string helpers must split, trim and clean text as expected.
 */
using System.Linq;
using DorvaTra.Common;
using Xunit;

namespace DorvaTra.Tests
{
    public class SpellingReportTests
    {
        [Fact]
        public void ReportListsEachMisspeltWordOnceAndForgetsThemWhenDisabled()
        {
            // "hedache" appears twice and "dizy" once; the report must still show each once.
            var ribbon = TestHost.Load("The patient has a hedache. She feels dizy and has a hedache.\rAll is well.");
            var check = TestHost.Control("ButtCheckReport");
            var display = TestHost.Control("ButtDisplayReport");
            Assert.False(ribbon.ButtDisplayReport_GetEnabled(display));

            ribbon.ButtCheckReport_Click(check, true);
            // The check ends asynchronously; the test waits until it has invalidated the whole
            // ribbon.
            Assert.True(TestHost.Until(() => TestHost.Invalidated().Contains("all")));
            Assert.True(ribbon.ButtCheckReport_GetPressed(check));
            Assert.True(ribbon.ButtDisplayReport_GetEnabled(display));
            ribbon.ButtDisplayReport_Click(display);
            // The report becomes the active document's whole text, one line per word in
            // alphabetical order, each with its first suggestion.
            Assert.Equal("Spelling report\rdizy: dizzy\rhedache: headache\r", TestHost.App.ActiveDocument.Content.Text);

            ribbon.ButtCheckReport_Click(check, false);
            Assert.False(ribbon.ButtCheckReport_GetPressed(check));
            Assert.False(ribbon.ButtDisplayReport_GetEnabled(display));
            Spell.Checker.CreateReport();
            // After disabling, a new report has only its heading.
            Assert.Equal("Spelling report\r", TestHost.App.ActiveDocument.Content.Text);
        }

        [Fact]
        public void WordFoundTwiceGivesOneEntryWithAtMostThreeSuggestions()
        {
            var document = new Microsoft.Office.Interop.Word.Application().Documents.Add();
            document.Content.Text = "teh cat saw teh dog.";
            var suggestions = ProofreadingErrors.GetErrorSuggestions(document.Content.SpellingErrors);
            Assert.Equal(new[] { "teh" }, suggestions.Keys);
            // The word list gives "teh" at least three nearest words, and only three are kept.
            Assert.Equal(3, suggestions["teh"].Length);
        }

        [Fact]
        public void StringRulesFollowTheirComments()
        {
            Assert.Equal("Hello", "Hello,.".RemoveSuperfluousSymbolsFromWord());
            Assert.Equal("don't", "don't".RemoveSuperfluousSymbolsFromWord());
            Assert.Equal(new[] { "a", "b" }, "a, b".SplitSentenceToWords());
            Assert.Equal(new[] { "a", "b" }, "a   b".SplitSentenceToWords());
            Assert.Equal(new[] { "It is.", "Next" }, "It is. Next".SplitTextToSentences());
            // The full stop inside "e.g." does not end a sentence.
            Assert.Single("e.g. next".SplitTextToSentences());
            // The space and hyphen are dropped; the dot before the extension stays.
            Assert.Equal("myfile1.txt", "my file-1.txt".ReplaceControlCharacter());
        }
    }
}
