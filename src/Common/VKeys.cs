namespace DorvaTra.Common
{
    /// <summary>
    /// Windows virtual-key codes of the keys that the typing monitor watches.
    /// </summary>
    public enum VKeys
    {
        BACK = 0x08,
        RETURN = 0x0D,
        SPACE = 0x20,
        DELETE = 0x2E,
        OEM_1 = 0xBA,
        OEM_COMMA = 0xBC,
        OEM_PERIOD = 0xBE,
        OEM_2 = 0xBF
    }
}
