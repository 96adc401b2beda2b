/*
 * Hosts a Word add-in. When Office asks for the ribbon, the add-in class creates one CustomRibbon.
 * Its constructor loads or creates the XML settings through Core.Start and, when IsProduction is
 * true, works out the feature flags from stored license keys. Office then calls the ribbon's named
 * callbacks to build and refresh the controls, and most visibility and enabled checks test one
 * flag in Features. Core.Setting is a static shared by the ribbon and by Core.Shutdown, which
 * writes it back to disk when the add-in shuts down. Speech state lives in the static Reader, and
 * the ribbon invalidates its reading controls after each change so Office asks again for their
 * images and enabled states.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Word = Microsoft.Office.Interop.Word;
using DorvaTra.Spell;
using Microsoft.Office.Tools.Word;
using System.Collections.Generic;
using Microsoft.Office.Interop.Word;
using DorvaTra.Data;
using DorvaTra.UI.Views;
using Document = Microsoft.Office.Interop.Word.Document;
using DorvaTra.AppLog;
using System.Runtime.InteropServices.ComTypes;
using DorvaTra.Common;
using DorvaTra.UI.ViewModels;

namespace DorvaTra
{
    /// <summary>
    /// Holds the one settings instance for the process. Start must run before anything reads
    /// Setting, and Shutdown writes whatever Setting holds at that moment.
    /// </summary>
    public static class Core
    {
        /// <summary>
        /// A stored zoom ruler factor must lie between MIN and MAX inclusive. A loaded value
        /// outside that range, for example 2.0 or 0, is replaced by 1.2.
        /// </summary>
        const float DEFAULT_ZOOM_FACTOR = 1.2F;
        const float MIN_ZOOM_FACTOR = 1.1F;
        const float MAX_ZOOM_FACTOR = 1.5F;
        /// <summary>
        /// Appended directly to the settings folder path, so the leading backslash serves as the
        /// path separator.
        /// </summary>
        const string PATH_TO_SETTINGS = @"\spxSetting.xml";

        /// <summary>
        /// Null until Start runs. Every ribbon callback that reads Core.Setting depends on the
        /// CustomRibbon constructor having called Start first.
        /// </summary>
        public static MyData Setting;
        public static string DefTemplate;
        public static void Start()
        {
            // Both folder paths are kept in MyData statics so that Shutdown later writes to the
            // same place. The working folder sits under the roaming application data folder, and
            // the settings folder is its AddIn subfolder.
            MyData.TorrivioWorkingDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\Torrivio Spelling Suite";
            MyData.TorrivioSettingDir = MyData.TorrivioWorkingDir + @"\AddIn";

            // CreateDirectory also creates any missing parent folders, so this one call creates
            // both the working folder and the settings folder on first run.
            if (!System.IO.Directory.Exists(MyData.TorrivioSettingDir))
            {
                System.IO.Directory.CreateDirectory(MyData.TorrivioSettingDir);
            }

            if (System.IO.File.Exists(MyData.TorrivioSettingDir + PATH_TO_SETTINGS))
            {
                // An exception thrown while reading or deserialising the file propagates out of
                // Start and out of the ribbon constructor that calls it.
                Setting = MyData.Load(System.IO.File.ReadAllText(MyData.TorrivioSettingDir + PATH_TO_SETTINGS));
                // Only the zoom ruler factor is range-checked after loading; every other loaded
                // value is used as read.
                if ((Setting.ZoomRulerFactor < MIN_ZOOM_FACTOR) || (Setting.ZoomRulerFactor > MAX_ZOOM_FACTOR))
                {
                    Setting.ZoomRulerFactor = DEFAULT_ZOOM_FACTOR;
                }
            }
            else
            {
                // With no settings file yet, a fresh object is given explicit values that replace
                // the property initialisers. For example, ZoomFactory becomes 100 instead of 1,
                // and the font name becomes empty instead of its initialiser value.
                Setting = new MyData();
                Setting.DefForeColor = System.Drawing.ColorTranslator.ToHtml(System.Drawing.Color.Black);
                Setting.DefBackColor = System.Drawing.ColorTranslator.ToHtml(System.Drawing.Color.White);
                Setting.ZoomFactory = 100;
                Setting.ZoomRulerFactor = DEFAULT_ZOOM_FACTOR;
                Setting.TorrivioInstallDir = "";
                Setting.TorrivioCommonDir = "";
                Setting.TorrivioFontName = "";
            }
        }

        /// <summary>
        /// Serialises Setting to a string, parses it into an XmlDocument and saves that to the
        /// settings path, overwriting any earlier file.
        /// </summary>
        internal static void Shutdown()
        {
            string xml = MyData.Save(Setting);
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml(xml);
            doc.Save(MyData.TorrivioSettingDir + PATH_TO_SETTINGS);

            // Runs only after the save has succeeded, because an exception from serialising or
            // saving leaves this method before reaching this call.
            KeyboardHook.GetInstance().Unistall();
        }
    }

    /// <summary>
    /// XmlSerializer writes each public read-write instance property as an element under the root
    /// named in the attribute. The two static path fields are never written or read by it.
    /// </summary>
    [System.Xml.Serialization.XmlRoot("TorrivioData")]
    public class MyData
    {
        /// <summary>
        /// Set by Core.Start, then read by Start and Shutdown to build the settings file path.
        /// </summary>
        static public string TorrivioWorkingDir;
        static public string TorrivioSettingDir;

        /// <summary>
        /// These initialisers apply to a fresh object. They also apply to any element missing from
        /// a loaded file, because the serializer runs the constructor first and then fills in only
        /// the elements it finds.
        /// </summary>
        public string TorrivioFontName { get; set; } = "Dyslex";
        public string DefBackColor { get; set; } = System.Drawing.ColorTranslator.ToHtml(System.Drawing.Color.White);
        public string DefForeColor { get; set; } = System.Drawing.ColorTranslator.ToHtml(System.Drawing.Color.Black);
        public double ZoomFactory { get; set; } = 1;
        public string TorrivioInstallDir { get; set; }
        public string TorrivioCommonDir { get; set; }
        /// <summary>
        /// Has no initialiser, so it stays null unless a loaded file supplies it.
        /// </summary>
        public Reminder.Data RemData { get; set; }
        public bool CurrApplyed { get; set; }
        public bool ACEnabled { get; set; }
        /// <summary>
        /// Has no initialiser, so it is 0 until Core.Start either sets it for a new file or
        /// replaces an out-of-range loaded value.
        /// </summary>
        public double ZoomRulerFactor { get; set; }
        /// <summary>
        /// Defaults to true, so in the expired-trial branch the license-expired window appears only
        /// when a loaded file stores false here.
        /// </summary>
        public bool DoNotShowOutOfDateMessageBox { get; set; } = true;
        public Options Options { get; set; }
        public MyData()
        {
            // Built here so that every instance has Options. On load, the serializer overwrites it
            // when the file contains that element. The alert values are read from Audible.Alert at
            // the moment of construction.
            Options = new Options(false, Audible.Alert.EnableAlert, Audible.Alert.SelectedSound);
        }
        /// <summary>
        /// The serializer throws InvalidOperationException when the text is not valid XML for this
        /// type; that exception is not caught here.
        /// </summary>
        public static MyData Load(string xml)
        {
            var deserializer = new System.Xml.Serialization.XmlSerializer(typeof(MyData));

            using (var reader = System.Xml.XmlReader.Create(new System.IO.StringReader(xml)))
            {
                return (MyData)deserializer.Deserialize(reader);
            }
        }
        
        public static string Save(MyData setting)
        {
            // Uses the runtime type of the argument, so Load and Save agree only while the object
            // is exactly a MyData.
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(setting.GetType());
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // The writer must be disposed before builder.ToString, because disposing flushes its
            // buffered output into the builder.
            using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(builder))
            {
                serializer.Serialize(writer, setting);
            }
            return builder.ToString();
        }

    }


    /// <summary>
    /// Office reaches this class through COM and calls its public methods by the names written in
    /// the ribbon XML. Renaming a callback therefore silently detaches it from its control.
    /// </summary>
    [ComVisible(true)]
    public class CustomRibbon : Microsoft.Office.Core.IRibbonExtensibility
    {
        /// <summary>
        /// Resolved on each access through Globals, which the ThisAddIn constructor sets before the
        /// ribbon object exists.
        /// </summary>
        public static Microsoft.Office.Interop.Word.Application App { get { return Globals.ThisAddIn.Application; } } 
        public Microsoft.Office.Core.IRibbonUI Ribbon;
        /// <summary>
        /// Null whenever the zoom ruler is not shown; BtZoomRuler_GetPressed derives the toggle
        /// state solely from this field.
        /// </summary>
        protected FZoomRuler ZoomRulerForm;

        /// <summary>
        /// Keeps its default value unless the constructor's license checks assign it. The
        /// visibility and enabled callbacks consult it only when IsProduction is true.
        /// </summary>
        public Features Features;
        
        /// <summary>
        /// When false, the constructor skips the license block and every GetVisible callback
        /// returns true.
        /// </summary>
        public bool IsProduction { get; set; }
        
        /// <summary>
        /// Maps a document to the font name its content had before the dyslexic-font toggle. An
        /// entry exists exactly while that document shows the settings font.
        /// </summary>
        readonly Dictionary<Word.Document, string> _curFonts = new Dictionary<Word.Document, string>();

        public CustomRibbon()
        {
            // Reader.Init runs before Core.Start. Core.Start must run before the license code
            // below reads Core.Setting.
            Reader.Init();

            Core.Start();

            if (IsProduction)
            {
                try
                {
                    Licensing_system.License license = null;
                    var licenseKey = Licensing_system.LicenseLoader.GetLicenseKeyValue("FullLicenseKey");
                    var trialLicenseKey = Licensing_system.LicenseLoader.GetLicenseKeyValue("TrialLicenseKey");

                    // With neither a full key nor a trial key stored, a new trial license is
                    // created and its date alert is shown straight away.
                    if (string.IsNullOrEmpty(licenseKey) && string.IsNullOrEmpty(trialLicenseKey))
                    {
                        license = Licensing_system.LicenseGenerator.CreateTrialLicense();
                        Utility.TorrivioUtility.ShowMessage(license.GetDateAlert(true), System.Windows.Forms.MessageBoxIcon.Warning);
                        Features = license.Features;
                    }
                    else if (string.IsNullOrEmpty(licenseKey) && !string.IsNullOrEmpty(trialLicenseKey))
                    {
                        license = Licensing_system.LicenseLoader.LoadLicense(trialLicenseKey);

                        // An expired trial sets Features to None and returns early. As a result,
                        // the last-check date is not updated and the flags are never set from the
                        // license.
                        if (license.IsOutOfDate())
                        {
                            if (!Core.Setting.DoNotShowOutOfDateMessageBox)
                            {
                                ShowLicenseExpiredMessagebox();
                            }

                            Features = Features.None;
                            return;
                        }

                        bool transfer = true;
                        string savedDate = Licensing_system.LicenseLoader.GetLicenseKeyValue(@"LastCheckDate");

                        if (!string.IsNullOrEmpty(savedDate))
                        {
                            // Shows the date warning at most once per day. Both dates are compared
                            // as short date strings: if the stored date is today, there is no
                            // message and no save; a stored date from an earlier day shows the
                            // alert.
                            if (DateTime.Parse(savedDate).ToShortDateString() == DateTime.Now.ToShortDateString())
                            {
                                transfer = false;
                            }
                        }

                        if (transfer)
                        {
                            var dateAlert = license.GetDateAlert(false);
                            if (!string.IsNullOrEmpty(dateAlert))
                            {
                                Utility.TorrivioUtility.ShowMessage(dateAlert, System.Windows.Forms.MessageBoxIcon.Warning);
                            }

                            // Stores today's date under the same key read above, so a second start
                            // on the same day skips the alert.
                            Licensing_system.LicenseGenerator.SaveSerialCode(System.DateTime.Now.ToShortDateString(), "LastCheckDate");
                        }

                        Features = license.Features;
                    }
                    else if (!string.IsNullOrEmpty("FullLicenseKey"))
                    {
                        // When a full key is present, all five flags are set together without
                        // loading or checking a license.
                        Features = Features.DysLex | Features.MedXpand | Features.VoiceReader | Features.Report | Features.ZoomRuler;
                    }
                }
                catch (Licensing_system.LicenseException ex)
                {
                    // Only LicenseException is handled. Features keeps whatever value it held at
                    // the point the exception was thrown.
                    Utility.TorrivioUtility.ShowMessage(ex.Message, MessageBoxIcon.Warning);
                }
            }
        }

        // A method of its own, so that the constructor loads the WPF window only when it is shown.
        void ShowLicenseExpiredMessagebox()
        {
            LicenseExpiredMessagebox licenseExpiredMessagebox = new LicenseExpiredMessagebox();
            licenseExpiredMessagebox.ShowDialog();
        }

        /// <summary>
        /// Ignores ribbonID and returns the same embedded XML for every ribbon type, or null if no
        /// resource matches that name.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
            return GetResourceText("DorvaTra.rExt.xml");
        }

        /// <summary>
        /// Office calls this once after loading the ribbon XML. Ribbon stays null until then, and
        /// every InvalidateControl call below depends on this having run.
        /// </summary>
        public void Ribbon_Load(Microsoft.Office.Core.IRibbonUI ribbonUI)
        {
            Ribbon = ribbonUI;

            Wd.Start();
            Reader.SpeechComplete += Reader_SpeechComplete;
        }

        /// <summary>
        /// Every GetVisible callback follows one rule: outside production, show the control; in
        /// production, show it only when its flag is set in Features. Office reads these once per
        /// invalidation, not continuously.
        /// </summary>
        public bool GroupTorrivio_GetVisible(Microsoft.Office.Core.IRibbonControl control)
        {
            if (!IsProduction) return true;

            return Features.HasFlag(Features.MedXpand);
        }
        public bool ButtDyslexicFont_GetVisible(Microsoft.Office.Core.IRibbonControl control)
        {
            if (!IsProduction) return true;

            return Features.HasFlag(Features.DysLex);
        }
        
        public bool ButtDyslexicAC_GetVisible(Microsoft.Office.Core.IRibbonControl control)
        {
            if (!IsProduction) return true;

            return Features.HasFlag(Features.MedXpand);
        }
        public bool GroupSpellCheck_GetVisible(Microsoft.Office.Core.IRibbonControl control)
        {
            if (!IsProduction) return true;

            return Features.HasFlag(Features.Report);
        }

        public bool GroupZoom_GetVisible(Microsoft.Office.Core.IRibbonControl control)
        {
            if (!IsProduction) return true;

            return Features.HasFlag(Features.ZoomRuler);
        }

        public bool BtZoomRuler_GetVisible(Microsoft.Office.Core.IRibbonControl control)
        {
            if (!IsProduction) return true;

            return Features.HasFlag(Features.ZoomRuler);
        }

        public bool GroupTTS_GetVisible(Microsoft.Office.Core.IRibbonControl control)
        {
            if (!IsProduction) return true;

            return Features.HasFlag(Features.VoiceReader);
        }
        
        /// <summary>
        /// The reverse of the other visibility checks: license registration appears only in
        /// production.
        /// </summary>
        public bool LicenseRegistrationGetVisible(Microsoft.Office.Core.IRibbonControl control)
        {
            return IsProduction;
        }
        
        /// <summary>
        /// Invalidating these three controls makes Office call their getImage, getEnabled and
        /// getLabel callbacks again. The start button then drops its pause image once speech
        /// finishes.
        /// </summary>
        void Reader_SpeechComplete(object sender, System.Speech.Synthesis.SpeakCompletedEventArgs e)
        {
            Ribbon.InvalidateControl("BtStartReading");
            Ribbon.InvalidateControl("BtStopReading");
            Ribbon.InvalidateControl("DmSelectVoice");
        }

        public System.Drawing.Image ButtDyslexicFont_GetImage(Microsoft.Office.Core.IRibbonControl control)
        {

            return Properties.Resources.DyslexFont;

        }

        /// <summary>
        /// The form is shown modelessly. The whole ribbon is invalidated only when the form closes,
        /// so the report toggle and the report button then reflect whatever EnableReport has
        /// become.
        /// </summary>
        void InitializeReport()
        {
            Logger.Info("InitializeReport");
            FInitializationSpellCheck initializationForm = new FInitializationSpellCheck();
            initializationForm.FormClosed += delegate (object o, System.Windows.Forms.FormClosedEventArgs i)
            {
                Ribbon.Invalidate();
            };
            initializationForm.Show();
        }

        /// <summary>
        /// The pressed argument is not used. The current EnableReport decides whether this click
        /// starts initialisation or turns reporting off.
        /// </summary>
        public void ButtCheckReport_Click(Microsoft.Office.Core.IRibbonControl control, bool pressed)
        {
            Logger.Info("Click on Enable Report.");

            if (!Spell.Checker.EnableReport)
            {
                InitializeReport();
            }
            else
            {
                // Turning reporting off refreshes the ribbon at once, while turning it on waits
                // for the initialisation form to close.
                Spell.Checker.Disable();
                Ribbon.Invalidate();
            }
        }

        public bool ButtCheckReport_GetPressed(Microsoft.Office.Core.IRibbonControl control)
        {
            return Spell.Checker.EnableReport;
        }

        public void ButtDisplayReport_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            Logger.Info("Click on Create Report.");
            Spell.Checker.TextChanging();
            Spell.Checker.CreateReport();
        }

        /// <summary>
        /// Always disabled while reporting is off. In production, it also requires the VoiceReader
        /// flag.
        /// </summary>
        public bool ButtDisplayReport_GetEnabled(Microsoft.Office.Core.IRibbonControl control)
        {
            if (!Spell.Checker.EnableReport) return false;


            if (!IsProduction) return true;


            return Features.HasFlag(Features.VoiceReader);
        }

        public bool ButtDyslexicAC_GetPressed(Microsoft.Office.Core.IRibbonControl control)
        {
            return Core.Setting.ACEnabled;
        }
        /// <summary>
        /// Writes the toggle straight into the settings, so Shutdown saves it with the rest of
        /// Core.Setting.
        /// </summary>
        public void ButtDyslexicAC_Click(Microsoft.Office.Core.IRibbonControl control, bool pressed)
        {
            Logger.Info("Click on MedXpand.");
            Core.Setting.ACEnabled = pressed;
        }
        /// <summary>
        /// Toggles per document: the first click records the content's font name and applies the
        /// settings font, and the second click restores the recorded name and removes the entry.
        /// For example, a document in Calibri switches to the settings font and then back to
        /// Calibri.
        /// </summary>
        public void ButtDyslexicFont_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            Logger.Info("Click on Dyslexic font.");
            Document document = App.ActiveDocument;
            if (_curFonts.TryGetValue(document, out string font))
            {
                document.Content.Font.Name = font;
                _curFonts.Remove(document);
            }
            else
            {
                _curFonts[document] = document.Content.Font.Name;
                document.Content.Font.Name = Core.Setting.TorrivioFontName;
            }
        }
        public System.Drawing.Image ButtDyslexicAC_GetImage(Microsoft.Office.Core.IRibbonControl control)
        {
            return Properties.Resources.MedXpand;
        }
        /// <summary>
        /// Builds the path from the install folder and the control's tag in the ribbon XML. For
        /// example, install folder C:\X with tag EN opens C:\X\EN_Speltest.docx. A failure is
        /// logged only; no message is shown to the user.
        /// </summary>
        public void ButtVersion_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            string url =  Core.Setting.TorrivioInstallDir  + '\\' + control.Tag;
            try
            {
                Logger.Info(url);
                Utility.TorrivioUtility.BrowseItem(url + "_Speltest.docx");
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }
        public void ButtFileInformation_Click(Microsoft.Office.Core.IRibbonControl control)
        {  
            Logger.Info("Click on File information.");
            Utility.TorrivioUtility.BrowseItem(Core.Setting.TorrivioCommonDir);

        }

        public System.Drawing.Bitmap ViewLog_GetImage(Microsoft.Office.Core.IRibbonControl control)
        {
            return Properties.Resources.Logview;
        }

        /// <summary>
        /// Looks in the same roaming folder that Core.Start uses as its working folder, at its top
        /// level rather than in the AddIn subfolder. A missing log file is only logged.
        /// </summary>
        public void ViewLog_Click(Microsoft.Office.Core.IRibbonControl control)
        {

            Logger.Info("Click on view Log button.");

            string logFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                    "Torrivio Spelling Suite", "AppLog.log");
            if (System.IO.File.Exists(logFile))
            {
                Utility.TorrivioUtility.BrowseItem(logFile);
            }
            else
            {
                Logger.Info("Log file is not found " + logFile);
            }
        }

        /// <summary>
        /// Shown modally, so the ribbon callback returns only after the window closes.
        /// </summary>
        public void ButtAbout_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            Logger.Info("Click on About Torrivio.");
            var aboutWindow = new AboutWindow();
            aboutWindow.ShowDialog();
        }

        public void ButtLicenseInformation_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            Logger.Info("Click on Torrivio License.");

            LicenseWindow licenseWindow = new LicenseWindow();
            // A new view model is created on every click, so the window shows state read fresh
            // when it opens.
            LicenseWindowViewModel licenseWindowViewModel = new LicenseWindowViewModel();
            licenseWindow.DataContext = licenseWindowViewModel;
            licenseWindow.ShowDialog();
        }

        public void ButtOption_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            Logger.Info("Click on Torrivio Options.");

            var optionWindowViewModel = new OptionWindowViewModel();
            var optionsWindow = new OptionsWindow();
            optionsWindow.DataContext = optionWindowViewModel;
            optionsWindow.ShowDialog();
        }

        public void cbDefinition_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            Logger.Info("Click on Torrivio definition .");
            // Takes only the first word of the selection, which in Word can include its trailing
            // space. The sidebar receives that text unchanged.
            string selectedText = App.Selection.Words[1].Text;
            if (AllowToPeformAction(selectedText))
            {
                Logger.Info($"Searching defination for '{selectedText}'");
                Globals.ThisAddIn.ProcessSideBarPanel(selectedText);
            }
            
        }

        /// <summary>
        /// Office evaluates this when the control is drawn or invalidated, so it reflects the
        /// selection at that moment. A blank or whitespace-only first word hides the entry.
        /// </summary>
        public bool IscbDefinitionVisible(Microsoft.Office.Core.IRibbonControl control)
        {

            return !string.IsNullOrWhiteSpace(App.Selection.Words[1].Text);

        }
        public System.Drawing.Image cbDefinition_GetImage(Microsoft.Office.Core.IRibbonControl control)
        {

            return Properties.Resources.TorrivioIcon.ToBitmap();

        }


        public void BtZoomScreen_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            Logger.Info("Click on Info button.");
            // Starts the system magnifier program from the system directory instead of zooming
            // inside Word.
            Utility.TorrivioUtility.BrowseItem(System.Environment.SystemDirectory + "\\magnify.exe");
        }

        /// <summary>
        /// Each press creates a new form, and each release closes it and clears the field so that
        /// BtZoomRuler_GetPressed returns false again.
        /// </summary>
        public void BtZoomRuler_Click(Microsoft.Office.Core.IRibbonControl control, bool pressed)
        {
            Logger.Info("Click on Zoom Ruler");
            if (pressed)
            {
                ZoomRulerForm = new FZoomRuler();
                ZoomRulerForm.Show();
            }
            else
            {
                if (ZoomRulerForm != null)
                {
                    ZoomRulerForm.Close();
                    ZoomRulerForm = null;
                }
            }
        }

        public bool BtZoomRuler_GetPressed(Microsoft.Office.Core.IRibbonControl control)
        {
            return ZoomRulerForm != null;
        }

        /// <summary>
        /// The tag Refresh clears the chosen voice, reloads the voice list and refreshes the start
        /// button. Any other tag is a voice name taken from DmSelectVoice_GetContent and becomes
        /// the active voice.
        /// </summary>
        public void DmSelectVoice_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            string tag = control.Tag;
            if (tag == "Refresh")
            {
                Reader.ActiveVoice = "";
                Reader.Refresh();
                Ribbon.InvalidateControl("BtStartReading");
            }
            else
            {
                Reader.ActiveVoice = tag;
            }
            // Invalidating the menu makes Office fetch its label and content again, so the new
            // voice name appears on it.
            Ribbon.InvalidateControl("DmSelectVoice");
        }

        public System.Drawing.Image DmSelectVoice_GetImage(Microsoft.Office.Core.IRibbonControl control)
        {
            return Properties.Resources.Voice;
        }

        public string DmSelectVoice_GetLabel(Microsoft.Office.Core.IRibbonControl control)
        {
            // Falls back to the prompt text whenever no voice is chosen, including right after
            // Refresh clears it.
            if (!string.IsNullOrEmpty(Reader.ActiveVoice))
                return Reader.ActiveVoice;

            return "Select a Voice";
        }


        /// <summary>
        /// Builds dynamic-menu XML with one button per voice (voice name in the tag, matching label
        /// as its text), then a separator and a Refresh button. The shared counter i keeps ids
        /// unique: with two voices, the ids are item_1, item_2, sep_3 and item_4.
        /// </summary>
        public string DmSelectVoice_GetContent(Microsoft.Office.Core.IRibbonControl control)
        {
            string xmlMenu = "";
            int i = 1;
            // Voices and VoiceLables are read at the same index, so both lists must have the same
            // order and length.
            for (int j = 0; j < Reader.Voices.Count; j++)
            {
                string voice = Reader.Voices[j];
                string lable = Reader.VoiceLables[j];
                xmlMenu += string.Format("<button id=\"DmSelectVoice_item_{0}\" label=\"{2}\" tag=\"{1}\" onAction=\"DmSelectVoice_Click\" getImage=\"DmSelectVoice_GetImage\" />",
                     i++, voice, lable);
            }

            xmlMenu += string.Format("<menuSeparator id=\"DmSelectVoice_sep_{0}\" />", i++);
            xmlMenu += string.Format("<button id=\"DmSelectVoice_item_{0}\" label=\"Refresh\" tag=\"Refresh\" onAction=\"DmSelectVoice_Click\" imageMso=\"AccessRefreshAllLists\" />",
                                                i++);
            // The wrapper must carry the customUI namespace, or Office rejects the dynamic menu
            // content.
            xmlMenu = @"<menu xmlns=""http://schemas.microsoft.com/office/2006/01/customui""> " + xmlMenu + "</menu>";

            return xmlMenu;
        }

        /// <summary>
        /// Disabled while speech can be stopped, so the voice cannot change partway through a
        /// reading.
        /// </summary>
        public bool DmSelectVoice_GetEnabled(Microsoft.Office.Core.IRibbonControl control)
        {
            if (!IsProduction) return Reader.Voices.Count > 0 && !Reader.CanBeStopped;

            return Reader.Voices.Count > 0 && !Reader.CanBeStopped && Features.HasFlag(Features.VoiceReader);
        }

        /// <summary>
        /// One button cycles through three states: resume if paused, pause if speaking, and
        /// otherwise read the current selection. Resume is checked before pause.
        /// </summary>
        public void BtStartReading_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            Logger.Info("Click on Read the selected Text.");
            if (Reader.CanBeResumed)
            {
                Reader.Speech.Resume();
            }
            else if (Reader.CanBePaused)
            {
                Reader.Speech.Pause();
            }
            else
            {
                string selectedText = App.Selection.Text;
                Logger.Info("Selected text is '" + selectedText + "'");

                if (AllowToPeformAction(selectedText))
                {
                    Reader.Speak(selectedText);
                }
            }
            // Refreshing afterwards lets BtStartReading_GetImage switch between the pause, play
            // and default images to match the new state.
            Ribbon.InvalidateControl("BtStartReading");
            Ribbon.InvalidateControl("BtStopReading");
            Ribbon.InvalidateControl("DmSelectVoice");
        }

        /// <summary>
        /// Carriage returns are removed before the check. A selection of only paragraph marks, such
        /// as "\r\r", therefore counts as empty and shows the message, whereas spaces alone still
        /// pass.
        /// </summary>
        private bool AllowToPeformAction(string selectedText)
        {
            selectedText = selectedText.Replace("\r", string.Empty);
            if (string.IsNullOrEmpty(selectedText))
            {
                Utility.TorrivioUtility.ShowMessage("Please select some text in order to perform this action",
                    MessageBoxIcon.Information);
                return false;
            }

            return true;
        }

        public System.Drawing.Image BtStartReading_GetImage(Microsoft.Office.Core.IRibbonControl control)
        {

            // The pause image wins whenever pausing is possible, and the play image appears only
            // when resuming is possible.
            if (Reader.CanBePaused)
                return Properties.Resources.Pause;
            else if (Reader.CanBeResumed)
                return Properties.Resources.Play;

            return Properties.Resources.TTS;
        }

        /// <summary>
        /// Requires at least one installed voice in every mode; in production, it also tests the
        /// Report flag.
        /// </summary>
        public bool BtStartReading_GetEnabled(Microsoft.Office.Core.IRibbonControl control)
        {
            if (Reader.Voices.Count <= 0) return false;

            if (!IsProduction) return true;

            return Features.HasFlag(Features.Report);
        }

        /// <summary>
        /// Stops by disposing the current Reader.Speech and then calling Reader.Renew, in that
        /// order, before the three reading controls are refreshed.
        /// </summary>
        public void BtStopReading_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            Logger.Info("Click on Stop the selected Text.");

            Reader.Speech.Dispose();
            Reader.Renew();

            Ribbon.InvalidateControl("BtStartReading");
            Ribbon.InvalidateControl("BtStopReading");
            Ribbon.InvalidateControl("DmSelectVoice");
        }
        public System.Drawing.Image BtStopReading_GetImage(Microsoft.Office.Core.IRibbonControl control)
        {
            return Properties.Resources.Stop;
        }

        public bool BtStopReading_GetEnabled(Microsoft.Office.Core.IRibbonControl control)
        {
            return Reader.CanBeStopped;
        }

        /// <summary>
        /// Compares resource names ignoring case and returns the whole text of the first match.
        /// Returns null when nothing matches.
        /// </summary>
        static string GetResourceText(string resourceName)
        {
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (System.IO.StreamReader resourceReader = new System.IO.StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            return null;
        }
    }

    public partial class ThisAddIn : Microsoft.Office.Tools.AddInBase
    {
        /// <summary>
        /// Taken from the factory in the constructor, and exposed to the ribbon through
        /// Globals.ThisAddIn.
        /// </summary>
        internal Word.Application Application;
        internal CustomRibbon ribbon;
        /// <summary>
        /// Null until the first definition lookup; after that, the same pane is reused for the life
        /// of the add-in.
        /// </summary>
        private Microsoft.Office.Tools.CustomTaskPane dictionaryPane;

        /// <summary>
        /// Publishes itself to Globals before Office requests the ribbon, so CustomRibbon.App
        /// resolves from the ribbon constructor onward.
        /// </summary>
        public ThisAddIn(ApplicationFactory factory)
        {
            Application = factory.Application;
            Globals.ThisAddIn = this;
            Startup += ThisAddIn_Startup;
            Shutdown += ThisAddIn_Shutdown;
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            Logger.Info("Add-in started.");
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            // Settings reach disk only through this handler, so changes made during a session that
            // ends without Shutdown are lost.
            Core.Shutdown();
        }

        protected override Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            // Keeps a reference to the ribbon it returns. Core.Start and the license checks run
            // inside this constructor, which Office calls when it first asks for the ribbon.
            return ribbon = new CustomRibbon();
        }

        /// <summary>
        /// Shows the definition side panel (made once) and looks the word up.
        /// </summary>
        internal void ProcessSideBarPanel(string selectedText)
        {
            // The pane and its WPF view are built on first use. Later calls only show the pane
            // again and load the new word.
            if (dictionaryPane == null)
            {
                var paneControl = new UserControl();
                paneControl.Controls.Add(new System.Windows.Forms.Integration.ElementHost { Dock = DockStyle.Fill, Child = new DictView { DataContext = new DictViewModel() } });
                dictionaryPane = CustomTaskPanes.Add(paneControl, "Definition");
            }
            dictionaryPane.Visible = true;
            // Relies on the ElementHost being the first control added above; adding another
            // control ahead of it makes this cast fail.
            var elementHost = (System.Windows.Forms.Integration.ElementHost)dictionaryPane.Control.Controls[0];
            ((DictView)elementHost.Child).LoadData(selectedText);
        }
    }

    internal static partial class Globals
    {
        /// <summary>
        /// Assigned in the ThisAddIn constructor and null before that, so code that runs earlier
        /// cannot reach the application through it.
        /// </summary>
        internal static ThisAddIn ThisAddIn { get; set; }
    }
}
