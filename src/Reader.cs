using System;
using System.Collections.Generic;
using System.Speech.Synthesis;

namespace DorvaTra
{
    /// <summary>
    /// Text to speech: the installed voices and the synthesizer that reads the selection.
    /// </summary>
    public static class Reader
    {
        public static SpeechSynthesizer Speech;
        public static readonly List<string> Voices = new List<string>();
        public static readonly List<string> VoiceLables = new List<string>();
        /// <summary>
        /// The voice to read with; "" is the engine's default.
        /// </summary>
        public static string ActiveVoice = "";

        public static event EventHandler<SpeakCompletedEventArgs> SpeechComplete;

        public static bool CanBePaused => Speech.State == SynthesizerState.Speaking;
        public static bool CanBeResumed => Speech.State == SynthesizerState.Paused;
        public static bool CanBeStopped => Speech.State != SynthesizerState.Ready;

        public static void Init()
        {
            Renew();
            Refresh();
        }

        /// <summary>
        /// A fresh synthesizer, after the last one was stopped.
        /// </summary>
        public static void Renew()
        {
            Speech = new SpeechSynthesizer();
            Speech.SpeakCompleted += (sender, e) => SpeechComplete?.Invoke(sender, e);
        }

        public static void Refresh()
        {
            Voices.Clear();
            VoiceLables.Clear();
            foreach (InstalledVoice voice in Speech.GetInstalledVoices())
            {
                Voices.Add(voice.VoiceInfo.Name);
                VoiceLables.Add(voice.VoiceInfo.Description);
            }
        }

        public static void Speak(string text)
        {
            if (!string.IsNullOrEmpty(ActiveVoice))
            {
                Speech.SelectVoice(ActiveVoice);
            }
            Speech.SpeakAsync(text);
        }
    }
}
