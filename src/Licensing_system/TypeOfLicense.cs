/*
 * The two kinds of licence: a trial licence and a full one.
 */
namespace DorvaTra.Licensing_system
{
    public enum TypeOfLicense
    {
        Trial,
        Full
    }
}
