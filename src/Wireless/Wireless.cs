using System.Text.RegularExpressions;
using Intel.Manageability.Exceptions;

namespace HLAPI.Wireless
{
	/// <summary>Represents Wireless Settings capabilities</summary>
	public struct WirelessCapabilities
	{
        /// <summary>
        /// Multiplier for GetHashCode. Each step is result * 397 ^ next, so field order counts:
        /// hashes 1 then 2 give 397 ^ 2 = 399, while 2 then 1 give 794 ^ 1 = 795.
        /// </summary>
        private const int PRIME_NUMBER = 397;

		/// <summary>Represents general AMT User Settings capabilities</summary>
        public UserCapabilities UserCapabilities;

        /// <summary>Represents all admin settings capabilities</summary>
        public AdminCapabilities AdminCapabilities;

        /// <summary>Represents all 802.1x settings capabilities</summary>
        public Admin1XCapabilities Admin1XCapabilities;

        /// <summary>Checks if two objects are equal</summary>
        /// <param name="other">Another object to compare to</param>
        /// <returns>True if the WirelessCapabilities are equal</returns>
        public bool Equals(WirelessCapabilities other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Equal only when all three members are equal by their own == operators. GetHashCode
            // mixes the same three members, so the two must change together.
            return other.AdminCapabilities == AdminCapabilities
                        && other.Admin1XCapabilities == Admin1XCapabilities
                        && other.UserCapabilities == UserCapabilities;
        }

        /// <summary>Gets this objects hash code</summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // In the default unchecked context the multiplications wrap on overflow instead of
            // throwing.
            int result = AdminCapabilities.GetHashCode();
            result = (result * PRIME_NUMBER) ^ Admin1XCapabilities.GetHashCode();
            result = (result * PRIME_NUMBER) ^ UserCapabilities.GetHashCode();

            return result;
        }

        /// <summary>Checks if two objects are equal</summary>
        /// <param name="obj">Another object to compare to</param>
        /// <returns>True if the objects are equal</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Any boxed value of another type is never equal, whatever its fields hold.
            if (obj.GetType() != typeof(WirelessCapabilities)) return false;
            return Equals((WirelessCapabilities)obj);
        }

        /// <summary>Checks if two objects are equal</summary>
        /// <param name="left">Left hand side</param>
        /// <param name="right">Right hand side</param>
        /// <returns>True if they are equal</returns>
        public static bool operator ==(WirelessCapabilities left, WirelessCapabilities right)
        {
            // This resolves to the static object.Equals, which boxes both values and ends in the
            // Equals(object) override. Writing left == right here would call this operator again
            // without end.
            return Equals(left, right);
        }

        /// <summary>Checks if two objects are equal</summary>
        /// <param name="left">Left hand side</param>
        /// <param name="right">Right hand side</param>
        /// <returns>True if they are equal</returns>
        public static bool operator !=(WirelessCapabilities left, WirelessCapabilities right)
        {
            return !Equals(left, right);
        }
    }

    /// <summary>Abstract class Profile</summary>
    public abstract class Profile
    {
        #region Private members

        /// <summary>
        /// Same mixing as in WirelessCapabilities: the name hash times 397, then XOR with the SSID
        /// hash.
        /// </summary>
        private const int PRIME_NUMBER = 397;

        /// <summary>
        /// In a verbatim string the doubled quote is one quote. Any of \ / : * ? &lt; &gt; | "
        /// anywhere in the name is refused.
        /// </summary>
        private const string INVALID_PROFILE_NAME = @"[\\/:*?<>|""]+";
        /// <summary>
        /// Anchored with ^, so space, !, # and ; are refused only as the first characters. "Office
        /// Net #2" passes.
        /// </summary>
        private const string INVALID_SSID_START = "^[ !#;]+";
        /// <summary>
        /// After C# and regex unescaping, the class holds seven characters: ? " $ [ \ ] and +. They
        /// are refused at any position.
        /// </summary>
        private const string INVALID_SSID = "[\\?\"\\$\\[\\\\\\]\\+]+";

        private string ssid;
        private string profileName;
        #endregion

        #region Internal methods

        /// <exception cref="ManageabilityIllegalInputException">Invalid input is supplied</exception>
        internal static void ValidatePSKPassphrase(string pskPassphrase)
        {
            // Length runs from 8 to 63 inclusive. A null argument fails here with
            // NullReferenceException.
            if (pskPassphrase.Length < 8)
            {
                throw new ManageabilityIllegalInputException("PSKPassphrase string must contain at least 8 characters");
            }

            if (pskPassphrase.Length > 63)
            {
                throw new ManageabilityIllegalInputException("PSKPassphrase's max length is 63 characters");
            }

            // One left-to-right pass, so the exception names only the first forbidden character
            // met.
            for (int i = 0; i < pskPassphrase.Length; ++i)
            {
                if (pskPassphrase[i] == ':')
                {
                    throw new ManageabilityIllegalInputException("PSKPassphrase \"" + pskPassphrase + "\" is not valid. PSKPassphrase cannot contain ':' character");
                }
                if (pskPassphrase[i] == ',')
                {
                    throw new ManageabilityIllegalInputException("PSKPassphrase \"" + pskPassphrase + "\" is not valid. PSKPassphrase cannot contain ',' character");
                }
                if (pskPassphrase[i] == '‖')
                {
                    throw new ManageabilityIllegalInputException("PSKPassphrase \"" + pskPassphrase + "\" is not valid. PSKPassphrase cannot contain '‖' character");
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>Internal member for ProfileName.</summary>
        public string ProfileName
        {
            get { return profileName; }
            /// <exception cref="ManageabilityIllegalInputException">Invalid input is supplied</exception>
            internal set
            {
                // On any refusal the stored name keeps its earlier value.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ManageabilityIllegalInputException("ProfileName could not be null or empty");
                }
                if (value.Length > 32)
                {
                    throw new ManageabilityIllegalInputException("ProfileName's max length is 32 characters");
                }
                if (Regex.IsMatch(value, INVALID_PROFILE_NAME))
                {
                    throw new ManageabilityIllegalInputException("ProfileName /" + value + " is not valid. ProfileName cannot contain these characters: \\ / : * ? < > | or \"");
                }
                profileName = value;
            }
        }

        /// <summary>Internal member for SSID.</summary>
        /// <exception cref="ManageabilityIllegalInputException">Invalid input is supplied</exception>
        public string SSID
        {
            get { return ssid; }
            set
            {
                // Null and empty values skip every check and are stored as given, which clears the
                // SSID.
                if (!string.IsNullOrEmpty(value))
                {
                    if (value.Length > 32)
                    {
                        throw new ManageabilityIllegalInputException("SSID string length must be between 1 to 32 characters long");
                    }
                    if (Regex.IsMatch(value, INVALID_SSID_START))
                    {
                        throw new ManageabilityIllegalInputException("SSID \"" + value + "\" is not valid. SSID string cannot begin with these characters:  !, # or ;. ");
                    }
                    if (Regex.IsMatch(value, INVALID_SSID))
                    {
                        throw new ManageabilityIllegalInputException("SSID \"" + value + "\" is not valid. SSID string cannot contain these 7 characters: +, $, ?, \",  [, \\, or ]");
                    }
                }
                ssid = value;
            }
        }

        #endregion

        #region Public methods

        /// <summary>Checks if two objects are equal</summary>
        /// <param name="other">Other profile</param>
        /// <returns>True if the objects are equal</returns>
        public bool Equals(Profile other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // String == is ordinal and case-sensitive, so "Home" and "home" are different
            // profiles.
            return other.ProfileName == ProfileName && other.SSID == SSID;
        }

        /// <summary>Gets this objects hash code</summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // ProfileName is still null after the parameterless constructor, so a null name or
            // SSID hashes as 0. This matches Equals, which treats two nulls as equal.
            int result = ProfileName != null ? ProfileName.GetHashCode() : 0;
            result = (result * PRIME_NUMBER) ^ (SSID != null ? SSID.GetHashCode() : 0);

            return result;
        }

        /// <summary>Checks if two objects are equal</summary>
        /// <param name="obj">Other object</param>
        /// <returns>True if the objects are equal</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Compares runtime types, so two different Profile subclasses with the same name and
            // SSID are never equal.
            if (obj.GetType() != GetType()) return false;
            return Equals((Profile)obj);
        }

        /// <summary>Checks if two objects are equal</summary>
        /// <param name="left">Left hand side</param>
        /// <param name="right">Right hand side</param>
        /// <returns>True if they are equal</returns>
        public static bool operator ==(Profile left, Profile right)
        {
            // Static object.Equals: two nulls are equal and one null is not. Otherwise the virtual
            // Equals(object) decides.
            return Equals(left, right);
        }

        /// <summary>Checks if two objects are equal</summary>
        /// <param name="left">Left hand side</param>
        /// <param name="right">Right hand side</param>
        /// <returns>True if they are equal</returns>
        public static bool operator !=(Profile left, Profile right)
        {
            return !Equals(left, right);
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Leaves ProfileName and SSID null without running the name rules.
        /// </summary>
        internal Profile()
        {
        }


        /// <summary>Initializes a new instance of the Profile class.</summary>
        /// <param name="profileName">Name of the profile.</param>
        /// <exception cref="ManageabilityIllegalInputException">Invalid input is supplied</exception>
        protected Profile(string profileName)
        {
            // Goes through the internal setter, so every subclass gets the name checks on
            // construction.
            ProfileName = profileName;
        }

        #endregion
    }
}
