/*
 * Holds an 802.1X wireless profile that adds encryption and authentication methods, an EAP
 * protocol, an optional CA certificate, a user credential, a PAC, a roaming identity and a client
 * certificate to the Profile base. Three public constructors either fix the protocol or accept it,
 * and each rejects missing mandatory inputs. The UserCredential, PAC and RoamingIdentity setters
 * check new values against whatever AuthenticationProtocol holds at that moment, so the outcome of
 * those checks depends on whether the protocol or the property is assigned first. Equality
 * compares every field, including the inherited ProfileName and SSID, and GetHashCode mixes the
 * same fields with the multiplier 397.
 */
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Intel.Manageability.Exceptions;

namespace HLAPI.Wireless
{
    public class Admin1XProfile : Profile
    {
        /// <summary>
        /// Multiplier applied between field hashes in GetHashCode.
        /// </summary>
        private const int PRIME_NUMBER = 397;

        /// <summary>
        /// The encryption method, authentication method and protocol can only be changed inside
        /// this assembly, so public callers fix them through a constructor.
        /// </summary>
        public AdminEncryptionMethod EncryptionMethod { get; internal set; }
        public Admin1XAuthenticationMethod AuthenticationMethod { get; internal set; }
        public bool IsPrimary { get; set; }

        public AuthenticationProtocol AuthenticationProtocol { get; internal set; }
        public CACertificate CACertificate { get; set; }

        private UserCredential userCredential;
        public UserCredential UserCredential
        {
            get { return userCredential; }
            // Under EAP_TLS a credential may carry a user name only, and a non-empty Password or
            // Domain throws. A null credential, or any credential under another protocol, is
            // stored without checks.
            set
            {
                if (value != null && AuthenticationProtocol == AuthenticationProtocol.EAP_TLS)
                {
                    if (!string.IsNullOrEmpty(value.Password))
                    {
                        throw new ManageabilityIllegalInputException("Inserted password is invalid when AuthenticationProtocol is EAP_TLS");
                    }
                    if (!string.IsNullOrEmpty(value.Domain))
                    {
                        throw new ManageabilityIllegalInputException("Inserted domain is invalid when AuthenticationProtocol is EAP_TLS");
                    }
                }
                userCredential = value;
            }
        }
        private PAC pac;
        public PAC PAC
        {
            get { return pac; }
            set
            {
                // A PAC with at least one protected access credential is accepted only under the
                // three EAP-FAST protocols, so a non-empty PAC under EAP_TLS throws. A null PAC,
                // or one whose credential collection is null or empty, is stored under any
                // protocol.
                if (null != value && value.ProtectedAccessCredential != null && value.ProtectedAccessCredential.Count() > 0 &&
                    AuthenticationProtocol != AuthenticationProtocol.EAP_FAST_MSCHAPv2 &&
                    AuthenticationProtocol != AuthenticationProtocol.EAP_FAST_GTC &&
                    AuthenticationProtocol != AuthenticationProtocol.EAP_FAST_TLS)
                {
                    throw new ManageabilityIllegalInputException("Inserted PAC is invalid when AuthenticationProtocol is " + AuthenticationProtocol);
                }
                pac = value;
            }
        }
        private string roamingIdentity;
        public string RoamingIdentity
        {
            get { return roamingIdentity; }
            set
            {
                // Null or empty values are stored under any protocol. Other values are rejected
                // under EAP_TLS and limited to 80 characters, so an 81-character identity throws.
                if (!string.IsNullOrEmpty(value))
                {
                    if (AuthenticationProtocol == AuthenticationProtocol.EAP_TLS)
                    {
                        throw new ManageabilityIllegalInputException("Inserted roaming identity is invalid when AuthenticationProtocol is EAP_TLS");
                    }

                    if (value.Length > 80)
                    {
                        throw new ManageabilityIllegalInputException("RoamingIdentity's max length is 80");
                    }
                }
                roamingIdentity = value;
            }
        }
        /// <summary>
        /// No setter check here; the constructors that require a client certificate test it for
        /// null themselves.
        /// </summary>
        public X509Certificate2 ClientCertificate { get; set; }
 
        /// <summary>
        /// Enum fields and IsPrimary are compared by value and CACertificate through its overloaded
        /// == operator. The client certificate matches by reference or through
        /// X509Certificate2.Equals, and the remaining fields use ==.
        /// </summary>
        public bool Equals(Admin1XProfile other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return other.AuthenticationMethod == AuthenticationMethod 
                && other.AuthenticationProtocol == AuthenticationProtocol
                && other.CACertificate == CACertificate 
                && (ReferenceEquals(other.ClientCertificate, ClientCertificate) ||  (ClientCertificate != null && ClientCertificate.Equals(other.ClientCertificate)))
                && other.EncryptionMethod == EncryptionMethod 
                && other.PAC == PAC 
                && other.IsPrimary == IsPrimary 
                && other.ProfileName == ProfileName 
                && other.RoamingIdentity == RoamingIdentity 
                && other.SSID == SSID 
                && other.UserCredential == UserCredential;
        }

        /// <summary>
        /// Starts from the authentication method and, for each further field, multiplies the
        /// running value by 397 and xors in that field's hash. A null certificate, PAC, roaming
        /// identity, SSID or credential contributes 0.
        /// </summary>
        public override int GetHashCode()
        {
            int result = AuthenticationMethod.GetHashCode();
            result = (result * PRIME_NUMBER) ^ AuthenticationProtocol.GetHashCode();
            result = (result * PRIME_NUMBER) ^ (CACertificate != null ? CACertificate.GetHashCode() : 0);
            result = (result * PRIME_NUMBER) ^ (ClientCertificate != null ? ClientCertificate.GetHashCode() : 0);
            result = (result * PRIME_NUMBER) ^ EncryptionMethod.GetHashCode();
            result = (result * PRIME_NUMBER) ^ (PAC != null ? PAC.GetHashCode() : 0);
            result = (result * PRIME_NUMBER) ^ IsPrimary.GetHashCode();
            result = (result * PRIME_NUMBER) ^ ProfileName.GetHashCode();
            result = (result * PRIME_NUMBER) ^ (RoamingIdentity != null ? RoamingIdentity.GetHashCode() : 0);
            result = (result * PRIME_NUMBER) ^ (SSID != null ? SSID.GetHashCode() : 0);
            result = (result * PRIME_NUMBER) ^ (UserCredential != null ? UserCredential.GetHashCode() : 0);
            return result;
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
            // The exact runtime type must match, so an instance of a class derived from
            // Admin1XProfile never equals a plain Admin1XProfile through this overload.
            if (obj.GetType() != typeof (Admin1XProfile))
            {
                return false;
            }
            return Equals((Admin1XProfile) obj);
        }

        /// <summary>
        /// object.Equals(left, right) returns true when both are null or the same reference, false
        /// when only one is null, and otherwise calls the Equals(object) override.
        /// </summary>
        public static bool operator ==(Admin1XProfile left, Admin1XProfile right)
        {
            return Equals(left, right);
        }


        public static bool operator !=(Admin1XProfile left, Admin1XProfile right)
        {
            return !Equals(left, right);
        }


        /// <summary>
        /// Leaves every property at its default and skips all the checks the public constructors
        /// make.
        /// </summary>
        internal Admin1XProfile()
        {
            
        }
        /// <summary>
        /// Builds an EAP_TLS profile. A non-empty user name and a client certificate are mandatory,
        /// and the credential is created from the user name alone.
        /// </summary>
        public Admin1XProfile (string profileName, AdminEncryptionMethod encryptionMethod, Admin1XAuthenticationMethod authenticationMethod,
            string userName, X509Certificate2 clientCertificate) : base(profileName)
        {

            if (string.IsNullOrEmpty(userName))
            {
                throw new ManageabilityIllegalInputException("UserName cannot be null or empty when AuthenticationProtocol equals to EAP_TLS");
            }
            if (clientCertificate == null)
            {
                throw new ManageabilityIllegalInputException("ClientCertificate cannot be null or empty. When AuthenticationProtocol contains \"EAP_TLS\", clien certificate is mandatory");
            }
                
            AuthenticationMethod = authenticationMethod;
            EncryptionMethod = encryptionMethod;
            this.UserCredential = new UserCredential(userName);
            AuthenticationProtocol = AuthenticationProtocol.EAP_TLS;
            ClientCertificate = clientCertificate;

        }
        /// <summary>
        /// Builds a profile for a caller-chosen protocol that needs a credential but no client
        /// certificate. The two certificate-based protocols, EAP_TLS and EAP_FAST_TLS, are refused
        /// here because they have their own constructors.
        /// </summary>
        public Admin1XProfile(string profileName, AdminEncryptionMethod encryptionMethod, Admin1XAuthenticationMethod authenticationMethod,
            AuthenticationProtocol authenticationProtocol, UserCredential userCredential) : base(profileName)
        {

            if (authenticationProtocol == AuthenticationProtocol.EAP_TLS)
            {
                throw new ManageabilityIllegalInputException("AuthenticationProtocol contains EAP_TLS is not valid. When AuthenticationProtocol contains EAP_TLS (0), user certificate is mandatory. In this constructor, user certificate is not mandatory");
            }
            if (AuthenticationProtocol.EAP_FAST_TLS == authenticationProtocol)
            {
                throw new ManageabilityIllegalInputException("AuthenticationProtocol contains EAP_FAST_TLS is not valid. When AuthenticationProtocol contains EAP_FAST_TLS (10), user certificate is mandatory, In this constructor user certificate is not mandatory");
            }
            if (userCredential == null)
            {
                throw new ManageabilityIllegalInputException("UserCredential cannot be null or empty. When AuthenticationProtocol contains \"" + authenticationProtocol + "\", user credential is mandatory");
            }

            AuthenticationMethod = authenticationMethod;
            EncryptionMethod = encryptionMethod;
            // The protocol is assigned before the credential, so the UserCredential setter
            // validates against the chosen protocol.
            AuthenticationProtocol = authenticationProtocol;
            UserCredential = userCredential;
        }

        /// <summary>
        /// Builds an EAP_FAST_TLS profile, which needs both a user credential and a client
        /// certificate. The UserCredential setter's password and domain checks apply only to
        /// EAP_TLS and do not restrict this credential.
        /// </summary>
        public Admin1XProfile(string profileName, AdminEncryptionMethod encryptionMethod, Admin1XAuthenticationMethod authenticationMethod,
            UserCredential userCredential, X509Certificate2 clientCertificate): base(profileName)
        {

            if (userCredential == null)
            {
                throw new ManageabilityIllegalInputException("UserCredential cannot be null or empty. When AuthenticationProtocol contains \"EAP_FAST_TLS\", user credential is mandatory");
            }
            if (clientCertificate == null)
            {
                throw new ManageabilityIllegalInputException("ClientCertificate cannot be null or empty. When AuthenticationProtocol contains \"EAP_FAST_TLS\", clien certificate is mandatory");
            }

            AuthenticationMethod = authenticationMethod;
            EncryptionMethod = encryptionMethod;
            AuthenticationProtocol = AuthenticationProtocol.EAP_FAST_TLS;
            UserCredential = userCredential;
            ClientCertificate = clientCertificate;
        }
    }
}
