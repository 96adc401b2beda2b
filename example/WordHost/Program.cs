// Plays Word's part for the add-in, and no more: opens a text file as the active document,
// loads ThisAddIn, asks it for its ribbon and runs commands read from standard input on a
// WinForms message loop. Commands: select START END, type TEXT, click ID [true|false],
// menu ID, show, quit.
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using DorvaTra;
using DorvaTra.Common;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Word;
using Word = Microsoft.Office.Interop.Word;

namespace WordHost
{
    /// <summary>
    /// Main opens the document, builds the add-in, turns the ribbon XML from GetCustomUI into the
    /// flat controls array and fires the root's onLoad callback, all before the message loop
    /// starts. A background thread then reads standard input and hands each line through Invoke to
    /// the STA thread, so every Word and ribbon call runs on the thread that owns the loop. Run
    /// dispatches each command to Click, Menu, ShowAll or Type. Click, Menu and ShowAll find
    /// elements in controls and call the ribbon callbacks named in their attributes by reflection
    /// through Call. Type blocks until the add-in's event queue reaches a marker placed after the
    /// key's own work. The static fields are set once in Main and only read afterwards.
    /// </summary>
    static class Program
    {
        [DllImport("user32.dll")]
        static extern int DeliverKey(int virtualKey, int up);

        static Word.Application app;
        static ThisAddIn addIn;
        static CustomRibbon ribbon;
        /// <summary>
        /// Every element of the ribbon XML that has an id attribute, in document order. Items
        /// inside a dynamicMenu are not here, because they exist only once getContent has been
        /// called.
        /// </summary>
        static XElement[] controls;

        /// <summary>
        /// Prints invalidation requests instead of redrawing anything, so the output shows which
        /// controls the add-in asked to refresh.
        /// </summary>
        class RibbonUI : IRibbonUI
        {
            public void Invalidate() => Console.WriteLine("ribbon: invalidate all");
            public void InvalidateControl(string ControlID) => Console.WriteLine("ribbon: invalidate " + ControlID);
        }

        class RibbonControl : IRibbonControl
        {
            public RibbonControl(XElement element)
            {
                // The string cast turns a missing attribute into null rather than throwing.
                Id = (string)element.Attribute("id");
                Tag = (string)element.Attribute("tag");
            }

            public string Id { get; }
            public string Tag { get; }
        }

        [STAThread]
        static void Main(string[] args)
        {
            app = new Word.Application();
            app.Documents.Open(args[0]);
            addIn = new ThisAddIn(new ApplicationFactory(app));
            // The cast is needed because Call looks callbacks up on CustomRibbon by name.
            ribbon = (CustomRibbon)addIn.RequestRibbon();
            // The ribbon is requested before Startup is raised, in the same order as the calls
            // listed in AddInBase.
            addIn.RaiseStartup();
            XDocument ui = XDocument.Parse(ribbon.GetCustomUI("Microsoft.Word.Document"));
            // Descendants includes nested elements, so buttons inside static menus and groups can
            // be found by id as well.
            controls = ui.Descendants().Where(e => e.Attribute("id") != null).ToArray();
            Call((string)ui.Root.Attribute("onLoad"), new RibbonUI());
            Console.WriteLine("loaded " + app.ActiveDocument.Name);

            var loop = new Control();
            // Reading Handle creates the window on this thread, which Invoke from the reader
            // thread needs; the control then belongs to the thread that runs Application.Run.
            var handle = loop.Handle;
            // A background thread does not keep the process alive once the message loop has ended.
            new Thread(() =>
            {
                string line;
                // Both the end of input and a line reading quit end the loop and lead to shutdown.
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    // Invoke waits for Run to return, so commands run one at a time in input
                    // order.
                    loop.Invoke(new Action(() => Run(line.Trim())));
                }
                loop.Invoke(new Action(() =>
                {
                    addIn.RaiseShutdown();
                    // The return value of DeliverKey decides which wording is printed.
                    Console.WriteLine("shut down; the keyboard hook is " + (DeliverKey((int)VKeys.SPACE, 1) == 0 ? "removed" : "still there"));
                    // Ends Application.Run below, so Main returns and the process exits.
                    Application.ExitThread();
                }));
            }) { IsBackground = true }.Start();
            Application.Run();
        }

        static void Run(string line)
        {
            // Blank lines and lines beginning with # are skipped without being echoed.
            if (line.Length == 0 || line.StartsWith("#"))
                return;
            Console.WriteLine("> " + line);
            // Splits into at most two parts, so the text after the command stays whole; "type a b"
            // gives rest "a b".
            string[] words = line.Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1] : "";
            try
            {
                switch (words[0])
                {
                    case "select":
                        // For "select 3 7" the span is [3, 7]. A doubled space yields an empty
                        // item, and int.Parse then throws; the catch below reports it.
                        int[] span = rest.Split(' ').Select(int.Parse).ToArray();
                        app.Selection.Start = span[0];
                        app.Selection.End = span[1];
                        Console.WriteLine("selected: " + Show(app.Selection.Text));
                        break;
                    case "type":
                        // A console line cannot hold a carriage return, so the two characters
                        // backslash-r stand for a paragraph mark.
                        foreach (char c in rest.Replace("\\r", "\r"))
                            Type(c);
                        break;
                    case "click":
                        Click(rest.Split(' '));
                        break;
                    case "menu":
                        // An unknown id gives null from Find, so Menu fails and the catch prints
                        // an error line.
                        foreach (XElement item in Menu(Find(rest)))
                            Console.WriteLine($"  {item.Name.LocalName} {(string)item.Attribute("id")} label={(string)item.Attribute("label")} tag={(string)item.Attribute("tag")}");
                        break;
                    case "show":
                        ShowAll();
                        break;
                    default:
                        Console.WriteLine("unknown command");
                        break;
                }
            }
            catch (Exception ex)
            {
                // Reflection wraps a callback's exception in TargetInvocationException, so it is
                // unwrapped to report the add-in's own exception.
                while (ex is TargetInvocationException && ex.InnerException != null)
                    ex = ex.InnerException;
                Console.WriteLine("error: " + ex.GetType().Name + ": " + ex.Message);
            }
            // Lets forms that the command opened show and run.
            for (int i = 0; i < 20; i++)
            {
                // Twenty rounds of 10 ms give about 200 ms of message pumping after each command.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// A key as Word gets it: down, the character into the document at the selection, up;
        /// then waits for the add-in's typing monitor to finish with it.
        /// </summary>
        static void Type(char c)
        {
            // The codes for letters and digits equal their upper-case character codes, so 'a'
            // becomes 0x41. Listed punctuation maps to its VKeys member, and any other character
            // gets 0.
            int key = char.IsLetterOrDigit(c) ? char.ToUpperInvariant(c)
                : c == ' ' ? (int)VKeys.SPACE : c == '.' ? (int)VKeys.OEM_PERIOD : c == ',' ? (int)VKeys.OEM_COMMA
                : c == ';' ? (int)VKeys.OEM_1 : c == '/' ? (int)VKeys.OEM_2 : c == '\r' ? (int)VKeys.RETURN : 0;
            // The key goes down before the text is inserted and up after it; KeyboardHook raises
            // KeyUp only for the release.
            DeliverKey(key, 0);
            app.Selection.Text = c.ToString();
            // Collapses the selection to its end, so the next character is added after this one
            // instead of replacing it.
            app.Selection.Start = app.Selection.End;
            DeliverKey(key, 1);
            var done = new ManualResetEvent(false);
            // A marker whose action only sets done; the thread blocks until the queue has run it.
            Wd.Queue.Add(new EventData(new Action<int, EventArgs>((n, e) => done.Set()), EventArgs.Empty));
            done.WaitOne();
        }

        static void Click(string[] args)
        {
            // Static controls are searched first. After that, each dynamicMenu's current content
            // is fetched, which calls every getContent callback.
            XElement control = Find(args[0]) ?? controls.Where(c => c.Name.LocalName == "dynamicMenu")
                .SelectMany(Menu).FirstOrDefault(c => (string)c.Attribute("id") == args[0]);
            if (control == null)
                throw new ArgumentException("no control " + args[0]);
            string action = (string)control.Attribute("onAction");
            if (control.Name.LocalName == "toggleButton")
            {
                // An explicit true or false wins. Otherwise the state flips: if getPressed returns
                // true, onAction gets false; with no getPressed, it gets true.
                bool pressed = args.Length > 1 ? bool.Parse(args[1])
                    : !(control.Attribute("getPressed") != null && (bool)Call((string)control.Attribute("getPressed"), new RibbonControl(control)));
                Call(action, new RibbonControl(control), pressed);
            }
            else
            {
                // Other controls get onAction with only the control as its argument.
                Call(action, new RibbonControl(control));
            }
        }

        static XElement Find(string id) => controls.FirstOrDefault(c => (string)c.Attribute("id") == id);

        static XElement[] Menu(XElement dynamicMenu)
        {
            string content = (string)Call((string)dynamicMenu.Attribute("getContent"), new RibbonControl(dynamicMenu));
            // getContent returns XML whose root holds the menu items; its child elements are
            // returned.
            return XElement.Parse(content).Elements().ToArray();
        }

        static void ShowAll()
        {
            foreach (XElement control in controls)
            {
                // Built-in controls have no callbacks in the add-in, so they are left out.
                if (control.Attribute("idMso") != null)
                    continue;
                var ribbonControl = new RibbonControl(control);
                string state = $"{control.Name.LocalName} {ribbonControl.Id}";
                if (control.Attribute("label") != null)
                    state += $" label={(string)control.Attribute("label")}";
                // For each getX attribute present, its callback's value is added under the
                // lower-cased name, as in "enabled=True".
                foreach (string what in new[] { "Label", "Visible", "Enabled", "Pressed", "Image" })
                {
                    string callback = (string)control.Attribute("get" + what);
                    if (callback != null)
                        state += $" {what.ToLower()}={Describe(Call(callback, ribbonControl))}";
                }
                Console.WriteLine("  " + state);
            }
            // Reads Reader.Speech directly, so the add-in's synthesizer must exist before show
            // runs.
            Console.WriteLine($"  speech {Reader.Speech.State} {Reader.Speech.OutputFile}");
            foreach (Word.Document document in app.Documents)
                Console.WriteLine($"  document {document.Name} font={document.Content.Font.Name}: {Show(document.Content.Text)}");
        }

        /// <summary>An image by the name of the add-in's resource that it shows.</summary>
        static object Describe(object value)
        {
            // Values other than bitmaps are printed as they are.
            if (!(value is Bitmap image))
                return value;
            var resources = DorvaTra.Properties.Resources.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.InvariantCulture, true, true);
            foreach (DictionaryEntry entry in resources)
            {
                // Matches only on size and the top-left pixel. If two resources agree on both, the
                // first one enumerated wins.
                if (entry.Value is Bitmap known && known.Size == image.Size && known.GetPixel(0, 0) == image.GetPixel(0, 0))
                    return entry.Key;
            }
            return "image";
        }

        /// <summary>
        /// Quotes the text and shows each carriage return as backslash-r, so it fits on one line.
        /// </summary>
        static string Show(string text) => "\"" + text.Replace("\r", "\\r") + "\"";

        static object Call(string name, params object[] args) =>
            typeof(CustomRibbon).GetMethod(name).Invoke(ribbon, args);
    }
}
