using System;

namespace DorvaTra.Common
{
    /// <summary>
    /// The parts of the add-in that a licence turns on.
    /// </summary>
    [Flags]
    public enum Features
    {
        None = 0,
        DysLex = 1,
        MedXpand = 2,
        VoiceReader = 4,
        Report = 8,
        ZoomRuler = 16
    }
}
