using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using DorvaTra;
using DorvaTra.Common;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Word;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorvaTra.Tests
{
    /// <summary>
    /// Loads the add-in as Word does, on a stand-in document, with a settings folder of its own.
    /// </summary>
    static class TestHost
    {
        /// <summary>
        /// Filled from any thread and read by tests, so every access takes its lock.
        /// </summary>
        static readonly List<string> invalidated = new List<string>();
        public static Word.Application App;
        public static ThisAddIn AddIn;

        [DllImport("user32.dll")]
        static extern int DeliverKey(int virtualKey, int up);

        class RibbonUI : IRibbonUI
        {
            public void Invalidate() => InvalidateControl("all");

            // The speech's end invalidates from another thread.
            public void InvalidateControl(string ControlID)
            {
                lock (invalidated)
                    invalidated.Add(ControlID);
            }
        }

        class RibbonControl : IRibbonControl
        {
            public string Id { get; set; }
            public string Tag { get; set; }
        }

        public static string[] Invalidated()
        {
            lock (invalidated)
                return invalidated.ToArray();
        }

        public static IRibbonControl Control(string id, string tag = null) => new RibbonControl { Id = id, Tag = tag };

        public static string FreshSettings()
        {
            string folder = Path.Combine(Path.GetTempPath(), "dorvatra-tests-" + Guid.NewGuid().ToString("N"));
            // The add-in's settings and log go under this variable, so each new folder starts from
            // defaults.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            return folder;
        }

        public static string Log() => File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "Torrivio Spelling Suite", "AppLog.log"));

        public static CustomRibbon Load(string text, bool freshSettings = true)
        {
            if (freshSettings)
                FreshSettings();
            App = new Word.Application();
            App.Documents.Add().Content.Text = text;
            AddIn = new ThisAddIn(new ApplicationFactory(App));
            var ribbon = (CustomRibbon)AddIn.RequestRibbon();
            AddIn.RaiseStartup();
            ribbon.Ribbon_Load(new RibbonUI());
            // Drops invalidations made during loading, so a later wait cannot be satisfied by
            // them.
            lock (invalidated)
                invalidated.Clear();
            return ribbon;
        }

        /// <summary>
        /// Types as Word would: key down, the character at the selection, key up; each time waits
        /// for the typing monitor's queue to reach the end.
        /// </summary>
        public static void Type(string text)
        {
            foreach (char c in text)
            {
                // Space, period and comma get their own key codes. Other characters use their
                // upper-case code, which equals the virtual-key code for letters and digits, e.g.
                // 'a' gives 0x41, VK A.
                int key = c == ' ' ? (int)VKeys.SPACE : c == '.' ? (int)VKeys.OEM_PERIOD : c == ',' ? (int)VKeys.OEM_COMMA : char.ToUpperInvariant(c);
                DeliverKey(key, 0);
                App.Selection.Text = c.ToString();
                // Collapses the selection after the typed character, as a caret after typing.
                App.Selection.Start = App.Selection.End;
                DeliverKey(key, 1);
                var done = new ManualResetEvent(false);
                // A marker event added after the key events; when it runs, the earlier ones have
                // been handled. Ten seconds without it fails the test.
                Wd.Queue.Add(new EventData(new Action<int, EventArgs>((n, e) => done.Set()), EventArgs.Empty));
                Assert.True(done.WaitOne(10000));
            }
        }

        /// <summary>Runs the WinForms messages until the condition holds.</summary>
        public static bool Until(Func<bool> condition)
        {
            // At most 2000 rounds of 10 ms, about 20 seconds. The final check is returned so the
            // caller can assert on it.
            for (int i = 0; i < 2000 && !condition(); i++)
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(10);
            }
            return condition();
        }
    }

    /// <summary>
    /// Runs stubs/services.py for the tests of one collection and points the add-in's service
    /// addresses at it.
    /// </summary>
    public sealed class ServicesFixture : IDisposable
    {
        const int Port = 8766;
        readonly Process services;

        public ServicesFixture()
        {
            // The addresses are changed before the script starts, so every request in the
            // collection goes to it.
            Properties.Settings.Default["SerialValidationUrl"] = $"http://127.0.0.1:{Port}/wp-json/serial/validation?serial_number=";
            Properties.Settings.Default["DictionaryUrl"] = $"http://127.0.0.1:{Port}/define?word=";
            // Five levels up from the test binary's folder, then into stubs.
            string script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/services.py"));
            services = Process.Start(new ProcessStartInfo("python3", $"\"{script}\" {Port}") { UseShellExecute = false });
            // Polls up to 100 times, 100 ms apart, until the port accepts a connection. If it
            // never does, the constructor still returns and the tests fail on their requests.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port))
                        return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Stops the script once the collection's tests are done.
        /// </summary>
        public void Dispose() => services.Kill();
    }

    /// <summary>
    /// xUnit builds one ServicesFixture for all tests marked Collection("services") and disposes it
    /// after the last.
    /// </summary>
    [CollectionDefinition("services")]
    public class ServicesCollection : ICollectionFixture<ServicesFixture>
    {
    }
}
