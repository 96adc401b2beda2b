/*
 * Reads Word spelling errors into a map from each cleaned-up word to at most three suggestions. It
 * also offers string helpers for trimming, splitting and filtering text.
 */
using Word = Microsoft.Office.Interop.Word;
using System.Collections.Generic;
using Range = Microsoft.Office.Interop.Word.Range;
using System.Text.RegularExpressions;

namespace DorvaTra.Common
{
    class ProofreadingErrors
    {
        public static Dictionary<string, string[]> GetErrorSuggestions(Word.ProofreadingErrors errors)
        {
            Dictionary<string, string[]> suggestionsByWord = new Dictionary<string, string[]>();
            foreach (Range item in errors)
            {
                string word = item.Text.RemoveSuperfluousSymbolsFromWord();
                // A word flagged more than once keeps only the suggestions from its last range.
                suggestionsByWord[word] = GetSpellingSuggestionArray(item);
            }
            return suggestionsByWord;
        }
        public static string[] GetSpellingSuggestionArray(Range err)
        {
            List<string> suggestions = new List<string>();
            int maxSuggestions = 3;
            Word.SpellingSuggestions spellingSuggestions = err.GetSpellingSuggestions(MainDictionary: err.LanguageID);
            int count = System.Math.Min(spellingSuggestions.Count, maxSuggestions);
            // Word collections are 1-based. With five suggestions, count is 3 and items 1 to 3 are
            // taken; with none, the array is empty.
            for (int i = 1; i <= count; i++)
            {
                suggestions.Add(spellingSuggestions[i].Name);
            }
            return suggestions.ToArray();
        }
        public static Word.ProofreadingErrors GetErrorsFromSentence(Word.Document activeDocument, Word.Selection selection)
        {
            int start = selection.Sentences.First.Start;
            int end = selection.Sentences.First.End;

            Word.Range sentenceRange = activeDocument.Range(start, end);

            return sentenceRange.SpellingErrors;
        }
    }
    public static class StringExtension
    {
        public static string RemoveSuperfluousSymbolsFromWord(this string word)
        {
            // Only the trailing run of characters other than ASCII letters, digits and apostrophes
            // is removed: "don't!?" gives "don't", while "(word)" gives "(word".
            return Regex.Replace(word, @"[^a-zA-Z0-9']+$", "", RegexOptions.Compiled);
        }

        public static string[] SplitSentenceToWords(this string sentence)
        {
            string[] delimiters = new string[] { " ", ", ", "\u00A0" };
            // A comma splits only when a space follows: "Hi, big  world" gives Hi, big and world,
            // and the empty piece from the double space is dropped.
            return sentence.Split(delimiters, System.StringSplitOptions.RemoveEmptyEntries);
        }

        public static string[] SplitTextToSentences(this string text)
        {
            // Splits at whitespace that follows a letter, digit or quote plus . ! or ?, and only
            // when an uppercase letter comes next. The punctuation stays with its sentence: "Go
            // now. Then stop" gives two parts, while "e.g. the" stays whole.
            return Regex.Split(text, @"(?<=['""A-Za-z0-9][\.\!\?])\s+(?=[A-Z])");
        }
        public static string ReplaceControlCharacter(this string text)
        {
            // Keeps only ASCII letters, digits, underscores and periods, so "a b-c.txt" becomes
            // "abc.txt".
            return Regex.Replace(text, @"[^a-zA-Z0-9_.]+", "", RegexOptions.Compiled);
        }
    }
}
