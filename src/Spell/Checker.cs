using System.Collections.Generic;
using System.Linq;
using DorvaTra.Common;
using Word = Microsoft.Office.Interop.Word;

namespace DorvaTra.Spell
{
    /// <summary>
    /// The spelling report: while it is enabled, it keeps each misspelt word with its suggestions.
    /// </summary>
    public static class Checker
    {
        private static readonly Dictionary<string, string[]> errors = new Dictionary<string, string[]>();

        public static bool EnableReport { get; set; }

        public static void AddErrors(Word.ProofreadingErrors proofreadingErrors)
        {
            foreach (var error in ProofreadingErrors.GetErrorSuggestions(proofreadingErrors))
            {
                errors[error.Key] = error.Value;
            }
        }

        /// <summary>
        /// Adds the errors of the sentence at the selection.
        /// </summary>
        public static void TextChanging()
        {
            Word.Application app = CustomRibbon.App;
            AddErrors(ProofreadingErrors.GetErrorsFromSentence(app.ActiveDocument, app.Selection));
        }

        /// <summary>
        /// Writes the kept words into a new document, one line a word with its suggestions.
        /// </summary>
        public static void CreateReport()
        {
            Word.Document report = CustomRibbon.App.Documents.Add();
            report.Content.InsertAfter("Spelling report\r");
            foreach (var error in errors.OrderBy(e => e.Key))
            {
                report.Content.InsertAfter(error.Key + ": " + string.Join(", ", error.Value) + "\r");
            }
        }

        public static void Disable()
        {
            EnableReport = false;
            errors.Clear();
        }
    }
}
