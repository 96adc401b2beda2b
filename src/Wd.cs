using System;
using System.Collections.Generic;
using System.Linq;
using DorvaTra.AppLog;
using DorvaTra.Audible;
using DorvaTra.Common;
using DorvaTra.UI.Commands;
using DorvaTra.Utility;
using Word = Microsoft.Office.Interop.Word;

namespace DorvaTra
{
    /// <summary>
    /// The typing monitor: after each word separator it expands a medical abbreviation, sounds the
    /// alert for a sentence with spelling errors and feeds the spelling report.
    /// </summary>
    public static class Wd
    {
        /// <summary>
        /// Shared queue: key releases add WordTyped here, and Program.Type adds its wait marker to
        /// the same queue.
        /// </summary>
        internal static readonly EventsQueue Queue = new EventsQueue();
        /// <summary>
        /// Replaced on each Start by the terms from GetACTerms.
        /// </summary>
        private static List<ACTerm> terms = new List<ACTerm>();

        public static void Start()
        {
            terms = TorrivioUtility.GetACTerms();
            Alert.EnableAlert = Core.Setting.Options.EnableAlert;
            Alert.SelectedSound = Core.Setting.Options.SelectedSound ?? Alert.SelectedSound;
            KeyboardHook hook = KeyboardHook.GetInstance();
            // Removing the handler before adding it keeps exactly one subscription if Start runs
            // more than once.
            hook.KeyUp -= Hook_KeyUp;
            hook.KeyUp += Hook_KeyUp;
            hook.Install();
        }

        private static void Hook_KeyUp(object sender, EventArgs<VKeys> e)
        {
            if (KeysSets.keysWordSeparators.Contains(e.Value))
            {
                // The hook callback only queues the work and does not touch the document itself.
                Queue.Add(new EventData(new Action<int, EventArgs>(WordTyped), e));
            }
        }

        private static void WordTyped(int remaining, EventArgs e)
        {
            // Any failure is logged here, so an exception never leaves the queued action.
            try
            {
                Word.Application app = CustomRibbon.App;
                if (Core.Setting.ACEnabled)
                {
                    ExpandLastWord(app.ActiveDocument, app.Selection);
                }
                // The sentence's errors are fetched only when the alert is enabled, because &&
                // stops evaluation early.
                if (Alert.EnableAlert && ProofreadingErrors.GetErrorsFromSentence(app.ActiveDocument, app.Selection).Count > 0)
                {
                    Logger.Info("Spelling error in the sentence: alert " + Alert.SelectedSound);
                    Alert.SelectedSound.Play();
                }
                if (Spell.Checker.EnableReport)
                {
                    Spell.Checker.TextChanging();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Typing monitor", ex);
            }
        }

        /// <summary>
        /// Replaces the word before the selection by its expansion when it is a term's Name.
        /// </summary>
        private static void ExpandLastWord(Word.Document document, Word.Selection selection)
        {
            // The text from the start of the sentence up to the caret. Its last word is the word
            // just finished.
            int sentenceStart = selection.Sentences.First.Start;
            string before = document.Range(sentenceStart, selection.Start).Text;
            string typed = before.SplitSentenceToWords().LastOrDefault();
            // An empty stretch of text yields no words, and nothing is expanded.
            if (typed == null)
                return;
            string word = typed.RemoveSuperfluousSymbolsFromWord();
            ACTerm term = terms.FirstOrDefault(t => t.Name == word);
            if (term == null)
                return;
            // Suppose the sentence starts at 100, before is "Pt has MI" and the split's last word
            // is "MI". It is found at index 7, and the range 107 to 109 is replaced. LastIndexOf
            // leaves earlier copies of the same word alone.
            int start = sentenceStart + before.LastIndexOf(typed, StringComparison.Ordinal);
            // The replaced length is that of the cleaned word, starting where the typed word
            // starts.
            document.Range(start, start + word.Length).Text = term.Value;
            Logger.Info($"Expanded '{word}' to '{term.Value}'");
        }
    }
}
