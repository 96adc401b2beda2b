// Stand-in for Word's object model (Microsoft.Office.Interop.Word), which needs Word itself:
// a document is its text, with the selection, words, sentences, font and spelling check that the
// add-in calls. A word is misspelt when Debian's word list (/usr/share/dict/words) lacks it,
// ignoring case; its suggestions are the list's words at the smallest edit distance.
// Collections are 1-based, as in Word.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Keeps a document as one string with ranges as plain offsets into it. Unlike Word, only the
    /// selection shifts with edits, and the font and language are one per document.
    /// </summary>
    public enum WdLanguageID { wdEnglishUS = 1033 }

    public class Application
    {
        public Application()
        {
            Documents = new Documents(this);
        }

        public Documents Documents { get; }
        public Document ActiveDocument { get; set; }
        public Selection Selection => ActiveDocument.Selection;
    }

    public class Documents : IEnumerable<Document>
    {
        readonly Application application;
        readonly List<Document> documents = new List<Document>();

        internal Documents(Application application)
        {
            this.application = application;
        }

        public int Count => documents.Count;

        /// <summary>A new empty document, which becomes the active one.</summary>
        public Document Add()
        {
            var document = new Document();
            documents.Add(document);
            application.ActiveDocument = document;
            return document;
        }

        /// <summary>Opens a text file; its line breaks become paragraph marks.</summary>
        public Document Open(string FileName)
        {
            Document document = Add();
            document.Name = Path.GetFileName(FileName);
            document.Content.Text = File.ReadAllText(FileName).Replace("\r\n", "\r").Replace('\n', '\r');
            return document;
        }

        public IEnumerator<Document> GetEnumerator() => documents.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Document
    {
        static int created;
        internal string text = "";
        internal string fontName = "Calibri";

        public Document()
        {
            Name = "Document" + ++created;
            Selection = new Selection(this);
        }

        public string Name { get; internal set; }
        public Selection Selection { get; }
        public Range Content => new Range(this, 0, text.Length);

        public Range Range(int Start, int End) => new Range(this, Start, End);

        /// <summary>Replaces a span of the text; the selection moves with the text after it.</summary>
        internal void Replace(int start, int end, string value)
        {
            text = text.Substring(0, start) + value + text.Substring(end);
            int delta = value.Length - (end - start);
            Func<int, int> move = p => p <= start ? p : p >= end ? p + delta : start + value.Length;
            // Only the selection follows the edit here. In Word every live Range shifts with
            // changes to the text before it, but a Range made by this stub keeps its old offsets.
            Selection.Start = move(Selection.Start);
            Selection.End = move(Selection.End);
        }
    }

    public class Range
    {
        static readonly Regex wordPattern = new Regex(@"[A-Za-z0-9']+ *|\r|[^A-Za-z0-9'\r] *");
        static readonly Regex sentencePattern = new Regex(@"[^.!?\r]*(?:[.!?]+ *\r?|\r|$)");
        static readonly Regex spellingPattern = new Regex(@"[A-Za-z0-9']+");
        protected readonly Document document;

        internal Range(Document document, int start, int end)
        {
            this.document = document;
            Start = start;
            End = end;
        }

        /// <summary>
        /// Start and End are stored as given, with no check. In Word, setting Start past End moves
        /// End up to it, and setting End before Start moves Start down to it.
        /// </summary>
        public int Start { get; set; }
        public int End { get; set; }

        public string Text
        {
            get { return document.text.Substring(Start, End - Start); }
            set
            {
                document.Replace(Start, End, value ?? "");
                End = Start + (value ?? "").Length;
            }
        }

        public Font Font => new Font(document);
        /// <summary>
        /// In this stub this is always English (US) and cannot be set. In Word it is the range's
        /// own language and can be set.
        /// </summary>
        public WdLanguageID LanguageID => WdLanguageID.wdEnglishUS;
        public Words Words => new Words(Pieces(wordPattern));
        public Sentences Sentences => new Sentences(Pieces(sentencePattern));

        public void InsertAfter(string Text)
        {
            document.Replace(End, End, Text);
            End += Text.Length;
        }

        /// <summary>The words of the range that the word list lacks; words with digits are left alone.</summary>
        public ProofreadingErrors SpellingErrors
        {
            get
            {
                var errors = new List<Range>();
                foreach (Match m in spellingPattern.Matches(Text))
                {
                    string word = m.Value.Trim('\'');
                    if (word.Length == 0 || word.Any(char.IsDigit) || WordList.Contains(word))
                        continue;
                    int start = Start + m.Index + m.Value.IndexOf(word, StringComparison.Ordinal);
                    errors.Add(new Range(document, start, start + word.Length));
                }
                return new ProofreadingErrors(errors);
            }
        }

        /// <summary>
        /// MainDictionary is ignored here. In Word it picks the dictionary the suggestions come
        /// from.
        /// </summary>
        public SpellingSuggestions GetSpellingSuggestions(object MainDictionary = null)
        {
            string word = Text.Trim();
            var names = WordList.Nearest(word);
            if (word.Length > 0 && char.IsUpper(word[0]))
                names = names.Select(n => char.ToUpper(n[0]) + n.Substring(1)).ToList();
            return new SpellingSuggestions(names.Select(n => new SpellingSuggestion(n)).ToList());
        }

        /// <summary>
        /// The document's pieces that the range touches; a collapsed range gives the piece that
        /// holds it (at the end of the text, the last piece).
        /// </summary>
        List<Range> Pieces(Regex pattern)
        {
            var pieces = pattern.Matches(document.text).Cast<Match>().Where(m => m.Length > 0)
                .Select(m => new Range(document, m.Index, m.Index + m.Length)).ToList();
            if (Start == End)
            {
                var holder = pieces.FirstOrDefault(p => p.Start <= Start && Start < p.End) ?? pieces.LastOrDefault();
                return holder == null ? new List<Range>() : new List<Range> { holder };
            }
            return pieces.Where(p => p.Start < End && p.End > Start).ToList();
        }
    }

    public class Selection : Range
    {
        internal Selection(Document document) : base(document, 0, 0)
        {
        }
    }

    public class Font
    {
        readonly Document document;

        internal Font(Document document)
        {
            this.document = document;
        }

        /// <summary>
        /// One name serves the whole document here, so setting it through any range's Font changes
        /// all the text. In Word a font name belongs to the range's own characters.
        /// </summary>
        public string Name
        {
            get { return document.fontName; }
            set { document.fontName = value; }
        }
    }

    public class RangeCollection : IEnumerable<Range>
    {
        readonly List<Range> items;

        internal RangeCollection(List<Range> items)
        {
            this.items = items;
        }

        public int Count => items.Count;
        public Range First => items[0];
        public Range this[int index] => items[index - 1];

        public IEnumerator<Range> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Words : RangeCollection
    {
        internal Words(List<Range> items) : base(items) { }
    }

    public class Sentences : RangeCollection
    {
        internal Sentences(List<Range> items) : base(items) { }
    }

    public class ProofreadingErrors : RangeCollection
    {
        internal ProofreadingErrors(List<Range> items) : base(items) { }
    }

    public class SpellingSuggestion
    {
        internal SpellingSuggestion(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class SpellingSuggestions
    {
        readonly List<SpellingSuggestion> items;

        internal SpellingSuggestions(List<SpellingSuggestion> items)
        {
            this.items = items;
        }

        public int Count => items.Count;
        public SpellingSuggestion this[int index] => items[index - 1];
    }

    /// <summary>Debian's word list, read once, in lower case.</summary>
    static class WordList
    {
        static readonly Lazy<string[]> words = new Lazy<string[]>(() =>
            File.ReadAllLines("/usr/share/dict/words").Select(w => w.ToLowerInvariant()).Distinct().ToArray());
        static readonly Lazy<HashSet<string>> lookup = new Lazy<HashSet<string>>(() => new HashSet<string>(words.Value));

        public static bool Contains(string word) => lookup.Value.Contains(word.ToLowerInvariant());

        /// <summary>The words at the smallest edit distance from the given one, in the list's order.</summary>
        public static List<string> Nearest(string word)
        {
            word = word.ToLowerInvariant();
            var nearest = new List<string>();
            int best = int.MaxValue;
            foreach (string candidate in words.Value)
            {
                if (Math.Abs(candidate.Length - word.Length) > best)
                    continue;
                int distance = Distance(word, candidate, best);
                if (distance < best)
                {
                    best = distance;
                    nearest.Clear();
                }
                if (distance == best)
                    nearest.Add(candidate);
            }
            return nearest;
        }

        /// <summary>Levenshtein distance; stops early, above the limit, once no row can stay within it.</summary>
        static int Distance(string a, string b, int limit)
        {
            var previous = new int[b.Length + 1];
            var current = new int[b.Length + 1];
            for (int j = 0; j <= b.Length; j++)
                previous[j] = j;
            for (int i = 1; i <= a.Length; i++)
            {
                current[0] = i;
                int rowMin = i;
                for (int j = 1; j <= b.Length; j++)
                {
                    int cost = a[i - 1] == b[j - 1] ? 0 : 1;
                    current[j] = Math.Min(Math.Min(current[j - 1] + 1, previous[j] + 1), previous[j - 1] + cost);
                    rowMin = Math.Min(rowMin, current[j]);
                }
                if (rowMin > limit)
                    return rowMin;
                var swap = previous;
                previous = current;
                current = swap;
            }
            return previous[b.Length];
        }
    }
}
