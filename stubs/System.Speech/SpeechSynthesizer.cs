// Stand-in for System.Speech.Synthesis, whose Windows speech engine cannot be had here.
// The voices are espeak-ng's; speaking runs espeak-ng, which writes the speech into a wav file
// in the temp folder, and lasts as long as that speech would play. Pause and Resume stop and
// continue that process and the playing time; SpeakCompleted is raised when the speech ends or
// is cancelled.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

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
        volatile bool cancelled;
        readonly Stopwatch played = new Stopwatch();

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
            process = Process.Start(info);
            State = SynthesizerState.Speaking;
            played.Restart();
            process.StandardInput.Write(textToSpeak);
            process.StandardInput.Close();
            new Thread(Play) { IsBackground = true }.Start(process);
        }

        /// <summary>Waits for espeak-ng, then for the speech's playing time, less the pauses.</summary>
        void Play(object speaking)
        {
            ((Process)speaking).WaitForExit();
            if (!cancelled)
            {
                using (var reader = new BinaryReader(File.OpenRead(OutputFile)))
                {
                    reader.BaseStream.Position = 28;
                    double seconds = (reader.BaseStream.Length - 44) / (double)reader.ReadInt32();
                    while (!cancelled && played.Elapsed.TotalSeconds < seconds)
                        Thread.Sleep(20);
                }
            }
            if (State == SynthesizerState.Ready)
                return;
            State = SynthesizerState.Ready;
            SpeakCompleted?.Invoke(this, new SpeakCompletedEventArgs(cancelled));
        }

        public void Pause()
        {
            if (State != SynthesizerState.Speaking)
                return;
            Run("kill", "-STOP " + process.Id);
            played.Stop();
            State = SynthesizerState.Paused;
        }

        public void Resume()
        {
            if (State != SynthesizerState.Paused)
                return;
            Run("kill", "-CONT " + process.Id);
            played.Start();
            State = SynthesizerState.Speaking;
        }

        /// <summary>Cancels the speech under way.</summary>
        public void Dispose()
        {
            if (State == SynthesizerState.Ready)
                return;
            cancelled = true;
            Run("kill", "-KILL " + process.Id);
        }

        static string Run(string program, string arguments)
        {
            using (var p = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }
    }
}
