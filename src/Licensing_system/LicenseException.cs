using System;

namespace DorvaTra.Licensing_system
{
    /// <summary>
    /// A licence that cannot be used; the message is shown to the user.
    /// </summary>
    public class LicenseException : Exception
    {
        public LicenseException(string message) : base(message)
        {
        }
    }
}
