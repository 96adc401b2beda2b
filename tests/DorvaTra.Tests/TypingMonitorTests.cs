/*
 * Exercises typing-driven features end to end through TestHost: abbreviation expansion switched
 * from the ribbon, the spelling report and audible alert fed by typed text, the background event
 * queue, and the abbreviation term list. Each typing test begins with TestHost.Load on an empty
 * document. The test that turns on Audible.Alert switches it off again before its asserts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DorvaTra.Common;
using DorvaTra.Utility;
using Xunit;

namespace DorvaTra.Tests
{
    public class TypingMonitorTests
    {
        [Fact]
        public void TypedAbbreviationsAreExpandedOnlyWhileMedXpandIsOn()
        {
            var ribbon = TestHost.Load("");
            ribbon.ButtDyslexicAC_Click(TestHost.Control("ButtDyslexicAC"), true);
            Assert.True(ribbon.ButtDyslexicAC_GetPressed(TestHost.Control("ButtDyslexicAC")));
            TestHost.Type("Pt has BP, HR ok. ");
            Assert.Equal("Pt has blood pressure, heart rate ok. ", TestHost.App.ActiveDocument.Content.Text);

            // With the toggle released, the same abbreviation is left as typed. This shows that
            // expansion follows the pressed state.
            ribbon.ButtDyslexicAC_Click(TestHost.Control("ButtDyslexicAC"), false);
            TestHost.Type("BP ");
            Assert.Equal("Pt has blood pressure, heart rate ok. BP ", TestHost.App.ActiveDocument.Content.Text);
        }

        [Fact]
        public void TypedSentenceFeedsTheReportAndAlertsWhileEnabled()
        {
            TestHost.Load("");
            Spell.Checker.EnableReport = true;
            Audible.Alert.EnableAlert = true;
            Audible.Alert.SelectedSound = Audible.Alert.SoundsList[3];
            TestHost.Type("She has a hedache. ");
            Audible.Alert.EnableAlert = false;
            // The typed sentence must already have written the alert entry to the log, and no log
            // entry may contain ERROR.
            Assert.Contains("Spelling error in the sentence: alert Notify", TestHost.Log());
            Assert.DoesNotContain("ERROR", TestHost.Log());
            Spell.Checker.CreateReport();
            Spell.Checker.Disable();
            Assert.Equal("Spelling report\rhedache: headache\r", TestHost.App.ActiveDocument.Content.Text);
        }

        [Fact]
        public void QueueRunsHandlersInOrderWithTheRemainingCountPastAThrowingOneAndDropsItemsAfterDispose()
        {
            var seen = new List<string>();
            var gate = new ManualResetEvent(false);
            var queue = new EventsQueue();
            // The first handler blocks on the gate and then throws, so the other three items queue
            // up behind it. The later handlers still run, which shows that one failure does not
            // stop the queue.
            queue.Add(new EventData(new Action<int, EventArgs>((n, e) => { gate.WaitOne(); throw new InvalidOperationException(); }), EventArgs.Empty));
            for (int i = 1; i <= 3; i++)
                queue.Add(new EventData(new Action<int, EventArgs>((n, e) => seen.Add(((UI.Commands.EventArgs<int>)e).Value + ":" + n)), new UI.Commands.EventArgs<int>(i)));
            gate.Set();
            Assert.True(SpinWait.SpinUntil(() => seen.Count == 3, 30000));
            // The int passed to each handler is the number of items still queued behind it: two
            // after item 1, one after item 2, none after item 3.
            Assert.Equal(new[] { "1:2", "2:1", "3:0" }, seen);
            Assert.True(SpinWait.SpinUntil(() => !queue.IsRunning, 30000));

            queue.Dispose();
            // An item added after Dispose is dropped, so the queue stays empty.
            queue.Add(new EventData(new Action<int, EventArgs>((n, e) => seen.Add("late")), EventArgs.Empty));
            Assert.True(queue.IsEmpty);
        }

        [Fact]
        public void TermListIsReadFromTheShippedResource()
        {
            var terms = TorrivioUtility.GetACTerms();
            Assert.Contains(terms, t => t.Name == "BP" && t.Value == "blood pressure");
            Assert.All(terms, t => Assert.False(string.IsNullOrEmpty(t.Value)));
        }
    }
}
