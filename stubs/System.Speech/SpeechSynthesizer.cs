// Stand-in for System.Speech.Synthesis, whose Windows speech engine cannot be had here.
// The voices are espeak-ng's; speaking runs espeak-ng, which writes the speech into a wav file
// in the temp folder. Pause and Resume stop and continue that process; SpeakCompleted is raised
// when it ends or is cancelled.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace System.Speech.Synthesis
{
    public enum SynthesizerState { Ready, Speaking, Paused }

    public class VoiceInfo
    {
        internal VoiceInfo(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public string Name { get; }
        public string Description { get; }
    }

    public class InstalledVoice
    {
        internal InstalledVoice(VoiceInfo voiceInfo)
        {
            VoiceInfo = voiceInfo;
        }

        public VoiceInfo VoiceInfo { get; }
    }

    public class SpeakCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal SpeakCompletedEventArgs(bool cancelled) : base(null, cancelled, null)
        {
        }
    }

    public sealed class SpeechSynthesizer : IDisposable
    {
        string voice;
        Process process;
        bool cancelled;

        public event EventHandler<SpeakCompletedEventArgs> SpeakCompleted;

        public SynthesizerState State { get; private set; }

        /// <summary>The wav file of the last speech.</summary>
        public string OutputFile { get; private set; }

        /// <summary>espeak-ng's voices: its language code as the name, its voice name as the description.</summary>
        public ReadOnlyCollection<InstalledVoice> GetInstalledVoices()
        {
            var lines = Run("espeak-ng", "--voices").Split('\n').Skip(1);
            return lines.Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(columns => columns.Length >= 4)
                .Select(columns => new InstalledVoice(new VoiceInfo(columns[1], columns[3].Replace('_', ' '))))
                .ToList().AsReadOnly();
        }

        public void SelectVoice(string name)
        {
            if (!GetInstalledVoices().Any(v => v.VoiceInfo.Name == name))
                throw new ArgumentException("No voice " + name, nameof(name));
            voice = name;
        }

        public void SpeakAsync(string textToSpeak)
        {
            OutputFile = Path.Combine(Path.GetTempPath(), "speech-" + Guid.NewGuid().ToString("N") + ".wav");
            var info = new ProcessStartInfo("espeak-ng", (voice != null ? "-v " + voice + " " : "") + "--stdin -w \"" + OutputFile + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true
            };
            cancelled = false;
            process = new Process { StartInfo = info, EnableRaisingEvents = true };
            process.Exited += (s, e) => Complete();
            State = SynthesizerState.Speaking;
            process.Start();
            process.StandardInput.Write(textToSpeak);
            process.StandardInput.Close();
        }

        public void Pause()
        {
            if (State != SynthesizerState.Speaking)
                return;
            Run("kill", "-STOP " + process.Id);
            State = SynthesizerState.Paused;
        }

        public void Resume()
        {
            if (State != SynthesizerState.Paused)
                return;
            Run("kill", "-CONT " + process.Id);
            State = SynthesizerState.Speaking;
        }

        /// <summary>Cancels the speech under way.</summary>
        public void Dispose()
        {
            if (State == SynthesizerState.Ready)
                return;
            cancelled = true;
            Run("kill", "-KILL " + process.Id);
            process.WaitForExit();
        }

        void Complete()
        {
            if (State == SynthesizerState.Ready)
                return;
            State = SynthesizerState.Ready;
            SpeakCompleted?.Invoke(this, new SpeakCompletedEventArgs(cancelled));
        }

        static string Run(string program, string arguments)
        {
            using (var p = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }
    }
}
