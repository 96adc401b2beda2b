using System.IO;
using System.Media;

namespace DorvaTra.Audible
{
    public enum TypeOfSound
    {
        None,
        CriticalStop,
        HardwareRemove,
        Notify,
        Windows_Hardware_Fail
    }

    /// <summary>
    /// The sound that the typing monitor plays when a sentence has spelling errors.
    /// </summary>
    public static class Alert
    {
        public static readonly Sound[] SoundsList =
        {
            new Sound(TypeOfSound.None, "None"),
            new Sound(TypeOfSound.CriticalStop, "Critical Stop"),
            new Sound(TypeOfSound.HardwareRemove, "Hardware Remove"),
            new Sound(TypeOfSound.Notify, "Notify"),
            new Sound(TypeOfSound.Windows_Hardware_Fail, "Hardware Fail")
        };

        public static bool EnableAlert { get; set; }
        public static Sound SelectedSound { get; set; } = SoundsList[0];
    }

    public class Sound
    {
        public Sound()
        {
        }

        public Sound(TypeOfSound typeOfSound, string name)
        {
            TypeOfSound = typeOfSound;
            Name = name;
        }

        public TypeOfSound TypeOfSound { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Plays the sound's wav resource; None plays nothing.
        /// </summary>
        public void Play()
        {
            if (TypeOfSound == TypeOfSound.None)
                return;
            Stream wav = Properties.Resources.ResourceManager.GetStream(TypeOfSound.ToString(), Properties.Resources.Culture);
            new SoundPlayer(wav).Play();
        }

        // A sound read back from the settings is the same as the list's entry of its type.
        public override bool Equals(object obj) => obj is Sound other && other.TypeOfSound == TypeOfSound;
        public override int GetHashCode() => TypeOfSound.GetHashCode();
        public override string ToString() => Name;
    }
}
