/*
 * Wraps a trusted root certificate together with an optional server certificate name and
 * comparison mode. Both public constructors assign the certificate through the RootCertificate
 * setter, so a null or non-self-issued certificate throws before the name and mode are stored.
 * Value equality covers all three properties and is used by == and !=, so two separately built
 * instances with the same certificate, name and mode compare equal.
 */
using System.Security.Cryptography.X509Certificates;
using Intel.Manageability.Exceptions;

namespace HLAPI.Wireless
{
    public class CACertificate
    {
        
        private const int PRIME_NUMBER = 397;
        public string ServerCertificateName { get; internal set; }
        /// <summary>
        /// Nullable, so an instance built with only a root certificate has no comparison mode and
        /// never equals one built with a name and mode.
        /// </summary>
        public ServerCertificateNamesComparison? ServerCertificateNameComparison { get; internal set; }


        private X509Certificate2 rootCertificate;
        public X509Certificate2 RootCertificate 
        {
            get { return rootCertificate; }
            set
            {
                if (value == null)
                {
                    throw new ManageabilityIllegalInputException("Certificate cannot be null or empty");
                }
                //Validate that it is the root Certificate - if it is CA certificate 
                if (value.Subject != value.Issuer)
                {
                    throw new ManageabilityIllegalInputException("Certificate must be trusted root certificate");
                }
                rootCertificate = value;
            }
        }

        public bool Equals(CACertificate other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Certificates match when they are the same reference or other's certificate equals
            // this one through X509Certificate2.Equals. The name is compared as a string, and the
            // nullable mode matches when both are null or both hold the same value.
            return (ReferenceEquals(other.RootCertificate, RootCertificate) 
                || (other.RootCertificate != null && other.RootCertificate.Equals(RootCertificate)))
                && other.ServerCertificateName == ServerCertificateName 
                && other.ServerCertificateNameComparison == ServerCertificateNameComparison;
        }

        /// <summary>
        /// Combines the certificate hash, the name hash (0 for a null name) and the nullable mode's
        /// hash, multiplying by 397 between steps inside unchecked so overflow wraps.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int result = RootCertificate.GetHashCode();
                result = (result*PRIME_NUMBER) ^ (ServerCertificateName != null ? ServerCertificateName.GetHashCode() : 0);
                result = (result * PRIME_NUMBER) ^ ServerCertificateNameComparison.GetHashCode();
                return result;
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != typeof (CACertificate))
            {
                return false;
            }
            return Equals((CACertificate) obj);
        }

        public static bool operator ==(CACertificate left, CACertificate right)
        {
            return Equals(left, right);
        }



        public static bool operator !=(CACertificate left, CACertificate right)
        {
            return !Equals(left, right);
        }



        /// <summary>
        /// Leaves RootCertificate unset, bypassing the setter's null and root checks.
        /// </summary>
        internal CACertificate()
        {

        }
        public CACertificate(X509Certificate2 rootCertificate)
        {
            RootCertificate = rootCertificate;
        }
        /// <summary>
        /// The name is checked first, so an empty name throws even when the certificate would also
        /// be rejected.
        /// </summary>
        public CACertificate(X509Certificate2 rootCertificate, string serverCertificateName, ServerCertificateNamesComparison serverCertificateNameComparison)
        {
            if (string.IsNullOrEmpty(serverCertificateName))
            {
                throw new ManageabilityIllegalInputException("ServerCertificateName cannot be null or empty");
            }
            RootCertificate = rootCertificate;
            ServerCertificateName = serverCertificateName;
            ServerCertificateNameComparison = serverCertificateNameComparison;
        }
    }
}
