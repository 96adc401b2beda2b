/*
 * Backs the options window. On construction it copies zoom, colors, the sound list and the alert
 * settings from Core.Setting into bindable properties, and creates new Options when none are
 * stored. OKCommand writes the chosen values back into the options and Core.Setting, updates the
 * static Alert settings, saves through MyData.Save and then raises OnClose. The options object is
 * static, so every instance shares it and the latest constructor decides which one is written.
 */
using DorvaTra.Audible;
using DorvaTra.AppLog;
using DorvaTra.Common;
using DorvaTra.UI.Commands;
using System;
using System.Windows;
using System.Windows.Input;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using System.Windows.Media;

namespace DorvaTra.UI.ViewModels
{
    internal class OptionWindowViewModel : CommonViewModel
    {
        public delegate void CloseEventHandler();
        public event CloseEventHandler OnClose;

        private static Options options;
        private bool enableAudioAlert;
        private Sound selectedSound;
        private int selectedFontSize = 13;

        public OptionWindowViewModel()
        {
            LoadDefaultSetting();
        }

        public bool EnableAudioAlert { get => enableAudioAlert; set { enableAudioAlert = value; OnPropertyChanged("EnableAudioAlert"); } }
        public Sound SelectedSound { get => selectedSound; set { selectedSound = value; OnPropertyChanged("SelectedSound"); } }
        public List<Sound> Sounds { get; set; }

        private ICommand playAlertCommand;
        public ICommand PlayAlertCommand
        {
            get
            {
                // Enabled only when a sound other than TypeOfSound.None is selected.
                return playAlertCommand ?? (playAlertCommand = new RelayCommand(x =>
                    {
                        if (SelectedSound != null)
                            SelectedSound.Play();
                    }, y => SelectedSound != null && SelectedSound.TypeOfSound != TypeOfSound.None));
            }
        }

        private ICommand okCommand;
        public ICommand OKCommand
        {
            get
            {
                return okCommand ?? (okCommand = new RelayCommand(x =>
                    {
                        // The options are updated before they are stored in Core.Setting and
                        // saved. OnClose runs last, so subscribers are told only after the save.
                        options.SelectedSound = SelectedSound;
                        options.CheckedEnableAlertCheckBox = EnableAudioAlert;
                        options.EnableAlert = EnableAudioAlert;
                        Alert.EnableAlert = EnableAudioAlert;
                        Alert.SelectedSound = SelectedSound;
                        Core.Setting.ZoomRulerFactor = Zoom;
                        Core.Setting.DefBackColor = BackgroundColor;
                        Core.Setting.DefForeColor = ForGroundColor;
                        Core.Setting.Options = options;
                        MyData.Save(Core.Setting);
                        OnClose?.Invoke();
                    }));
            }
        }

        /// <summary>
        /// A new list on each read: 10, then 12 through 27, with 11 absent; the default 13 is one
        /// of the entries.
        /// </summary>
        public List<int> CustomFontSize => new List<int> { 10, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27 };
        public int SelectedFontSize { get => selectedFontSize; set { selectedFontSize = value; OnPropertyChanged("SelectedFontSize"); } }

        private void LoadDefaultSetting()
        {
            Zoom = Core.Setting.ZoomRulerFactor;
            // The slider uses whole percents, so a factor of 1.25 gives 125.
            SliderValue = (int)Math.Round(Core.Setting.ZoomRulerFactor * 100);
            BackgroundColor = Core.Setting.DefBackColor;
            ForGroundColor = Core.Setting.DefForeColor;
            // ToList builds a new list, so adding to or removing from Sounds does not alter
            // Alert.SoundsList.
            Sounds = Alert.SoundsList.ToList();
            try
            {
                // When Core.Setting has no options, fresh ones are built from the current alert
                // state. Any exception is logged and leaves SelectedSound unchanged.
                if (!LoadSettings())
                {
                    AddNewSettingToSettingsList();
                }
                SelectedSound = options.SelectedSound;
                Alert.SelectedSound = options.SelectedSound;
            }
            catch (Exception ex)
            {
                Logger.Error("FOption->" + ex.Message, ex);
            }
        }

        private bool LoadSettings()
        {
            Logger.Info("Loading setting");
            if (Core.Setting.Options != null)
            {
                options = Core.Setting.Options;
                EnableAudioAlert = options.CheckedEnableAlertCheckBox;
                Alert.EnableAlert = options.EnableAlert;
                Logger.Info("loaded setting");
                return true;
            }
            return false;
        }

        private void AddNewSettingToSettingsList()
        {
            // Runs only when no stored options exist, so EnableAudioAlert still holds the field's
            // default false and is passed along with the current static Alert values.
            options = new Options(EnableAudioAlert, Alert.EnableAlert, Alert.SelectedSound);
        }
    }
}
