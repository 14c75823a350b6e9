// Stand-in for GCertificate of the maker's Telvovio.Security library, which can't be had here:
// only the members that Telvovio.WsDms.Common calls, read from an X509Certificate2.
using System.Security.Cryptography.X509Certificates;

namespace Telvovio.Security.Service
{
    public class GCertificate
    {
        private X509Certificate2 moCertificate;

        public GCertificate(X509Certificate2 aCertificate)
        {
            moCertificate = aCertificate;
        }

        public string Subject { get { return moCertificate.Subject; } }
        public string Issuer { get { return moCertificate.Issuer; } }
        public string SerialNumber { get { return moCertificate.SerialNumber; } }
        public string Thumbprint { get { return moCertificate.Thumbprint; } }
    }
}
