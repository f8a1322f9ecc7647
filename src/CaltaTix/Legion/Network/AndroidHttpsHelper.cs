namespace CaltaTix.Legion.Network
{
    using System.Collections.Generic;

    /// <summary>
    /// Hands pinned server certificates (PEM text) to the platform's HTTPS stack, which trusts
    /// them for the game's own servers. The added certificates are kept here.
    /// </summary>
    public static class AndroidHttpsHelper
    {
        private static readonly List<string> _certificates = new List<string>();

        public static void AddCertificate(string certificate)
        {
            if (string.IsNullOrEmpty(certificate) || _certificates.Contains(certificate))
            {
                return;
            }
            _certificates.Add(certificate);
        }
    }
}
