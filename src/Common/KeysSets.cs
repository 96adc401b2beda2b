/*
 * Holds two fixed key groups: the keys that end a word (space, period, comma, return, OEM_1,
 * OEM_2) and the two keys that delete characters.
 */
namespace DorvaTra.Common
{
    public static class KeysSets
    {
        public static readonly VKeys[] keysWordSeparators;
        public static readonly VKeys[] keysLettersRemove;

        static KeysSets()
        {
            keysWordSeparators = new[] { VKeys.SPACE, VKeys.OEM_PERIOD, VKeys.OEM_COMMA, VKeys.OEM_1, VKeys.OEM_2, VKeys.RETURN };
            keysLettersRemove = new[] { VKeys.DELETE, VKeys.BACK };
        }
    }
}
