/*
 * Holds a wireless profile secured in one of three ways: open with no encryption, WEP keys, or a
 * pre-shared key given as a passphrase or as a 32-byte value. Each public constructor picks one of
 * these shapes and routes its inputs through the internal setters, which validate them. Keys
 * converts short ASCII WEP keys to hexadecimal, KeyIndex limits the active key to 0-3, PSKValue
 * enforces 32 bytes and PSKPassphrase calls ValidatePSKPassphrase. Equality covers the methods,
 * the keys in order, the key index, the PSK data and the inherited ProfileName and SSID, and
 * GetHashCode mixes these fields with the multiplier 397.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Intel.Manageability.Exceptions;
using Intel.Manageability.Utils;


namespace HLAPI.Wireless
{
    public class UserProfile : Profile
    {
        private const int PRIME_NUMBER = 397;

        public UserAuthenticationMethod AuthenticationMethod { get; internal set; }
        public UserEncryptionMethod EncryptionMethod { get; internal set; }
        private List<string> keys;
        public List<string> Keys
        {
            get { return keys; }
            internal set
            {
                // The setter works on a copy, so converting ASCII keys to hex never modifies the
                // caller's list.
                List<string> tempKeys = new List<string>(value);

                if (value != null)
                {
                    // Only the first four entries, indices 0 to 3, are checked or converted; later
                    // entries are kept as given, and null or empty entries are skipped.
                    for (int i = 0; i < 4; i++)
                    {

                        if (tempKeys.Count - 1 >= i && !string.IsNullOrEmpty(tempKeys[i]))
                        {
                            // Lengths 10 and 26 are taken as hexadecimal keys and must match
                            // VALID_KEYS, so "0123456789" passes while "012345678g" throws.
                            if (tempKeys[i].Length == 10 || tempKeys[i].Length == 26) // 64 or 128 bits
                            {
                                if (!Regex.IsMatch(tempKeys[i], VALID_KEYS))
                                {
                                    throw new ManageabilityIllegalInputException("When key's length is " + tempKeys[i].Length +
                                                                                   " , Key must contain hexadecimal characters");
                                }
                            }
                            else if (tempKeys[i].Length == 5 || tempKeys[i].Length == 13)
                            {
                                // Lengths 5 and 13 are taken as ASCII keys and rewritten as the
                                // uppercase hex of each character code, so "abcde" becomes
                                // "6162636465", a 10-character key.
                                StringBuilder builder = new StringBuilder();
                                foreach (char character in tempKeys[i])
                                {
                                    builder.Append(Convert.ToUInt32(character).ToString("X"));
                                }
                                tempKeys[i] = builder.ToString();
                            }
                            else
                            {
                                // Any other non-empty length, such as 8, is rejected.
                                throw new ManageabilityIllegalInputException("WEP key must be one of the following: 5 or 13 ASCII case-sensitive characters / 10 or 26 hexadecimal [0-9a-f] case-insensitive characters.");
                            }
                        }
                    }
                }
                // The stored list holds the converted keys, so reading Keys back can differ from
                // what was passed in.
                keys = tempKeys;
            }
        }

        private uint? keyIndex;

        public uint? KeyIndex
        {
            get { return keyIndex; }
            internal set
            {
                // Null clears the index; any other value must be 0 to 3, matching the four key
                // slots the Keys setter handles.
                if (value != null && 
                   ( (value < 0) || (value > 3)))
                {
                    throw new ManageabilityIllegalInputException("KeyIndex \"" + value + "\" is not valid. KeyIndex shall contain the index of the active key in the Keys array property. Valid KeyIndex value 0-3 range");
                }
                keyIndex = value;
            }
        }

        private byte[] pskValue;
        public byte[] PSKValue
        {
            get { return pskValue; }
            internal set
            {
                // Null is allowed; otherwise the array must be exactly 32 bytes, so a 31- or
                // 33-byte array throws.
                if (value != null && value.Length != 32)
                {
                    throw new ManageabilityIllegalInputException("PSKValue's length must be 32");
                }
                pskValue = value;
            }
        }

        private string pskPassphrase;
        public string PSKPassphrase
        {
            get { return pskPassphrase; }
            internal set
            {
                // Null and empty values skip ValidatePSKPassphrase and are stored as given.
                if (!string.IsNullOrEmpty(value))
                {
                    ValidatePSKPassphrase(value);
                }
                pskPassphrase = value;
            }
        }

        private const string VALID_KEYS = "^[0-9a-fA-F]+$";
        /// <summary>
        /// Lookaheads require at least one lowercase letter, one digit and one non-word character;
        /// whitespace is forbidden and the length must be 7 to 30. "abc123!" matches, while
        /// "abc1234" fails for lack of a symbol.
        /// </summary>
        private const string VALID_PSK_PASSPHRASE = @"^(?=(.*[a-z]){1,})(?=(.*[\d]){1,})(?=(.*[\W]){1,})(?!.*\s).{7,30}$";

        /// <summary>
        /// Keys are compared in order with SequenceEqual after a reference or both-null shortcut,
        /// and PSKValue through Utils.ByteArrayCompare; the remaining fields use ==.
        /// </summary>
        public bool Equals(UserProfile other)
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
                && other.EncryptionMethod == EncryptionMethod 
                && other.ProfileName == ProfileName 
                && other.SSID == SSID
                && other.PSKPassphrase == PSKPassphrase
                && Utils.ByteArrayCompare(other.PSKValue, PSKValue)
                && other.KeyIndex == KeyIndex
                && (ReferenceEquals(other.Keys, Keys) || (other.Keys != null && Keys != null && other.Keys.SequenceEqual(Keys)));
        }

        /// <summary>
        /// Hashes the fields Equals compares, each step multiplying the running value by 397 and
        /// xoring in the next field hash. A null SSID or passphrase contributes 0, and unchecked
        /// lets overflow wrap.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int result = AuthenticationMethod.GetHashCode();
                result = (result*PRIME_NUMBER) ^ EncryptionMethod.GetHashCode();
                result = (result * PRIME_NUMBER) ^ Utils.ElementsHashCode(Keys);
                result = (result * PRIME_NUMBER) ^ KeyIndex.GetHashCode();
                result = (result*PRIME_NUMBER) ^ ProfileName.GetHashCode();
                result = (result*PRIME_NUMBER) ^ (SSID != null ? SSID.GetHashCode() : 0);
                result = (result * PRIME_NUMBER) ^ (PSKPassphrase != null ? PSKPassphrase.GetHashCode() : 0);
                result = (result * PRIME_NUMBER) ^ Utils.ElementsHashCode(PSKValue);
                result = (result*PRIME_NUMBER) ^ (SSID != null ? SSID.GetHashCode() : 0);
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
            // The exact runtime type must match, so an instance of a derived class never equals a
            // plain UserProfile through this overload.
            if (obj.GetType() != typeof (UserProfile))
            {
                return false;
            }
            return Equals((UserProfile) obj);
        }

        /// <summary>
        /// object.Equals handles null and same-reference operands before calling the Equals(object)
        /// override.
        /// </summary>
        public static bool operator ==(UserProfile left, UserProfile right)
        {
            return Equals(left, right);
        }


        public static bool operator !=(UserProfile left, UserProfile right)
        {
            return !Equals(left, right);
        }


        /// <summary>
        /// Skips every check the public constructors make and leaves the methods at their enum
        /// defaults.
        /// </summary>
        internal UserProfile()
        {
            
        }
        /// <summary>
        /// Open system with no encryption, so no keys or PSK data are set.
        /// </summary>
        public UserProfile(string profileName) : base(profileName)
        {
            AuthenticationMethod = UserAuthenticationMethod.OpenSystem;
            EncryptionMethod = UserEncryptionMethod.None;
        }

        /// <summary>
        /// Builds an open-system WEP profile from the given keys, with keyIndex marking the active
        /// one.
        /// </summary>
        public UserProfile(string profileName, List<string> keys, uint keyIndex): base(profileName)
        {
            
            if (keys == null || keys.Count == 0)
            {
                throw new ManageabilityIllegalInputException(
                    "Keys cannot be null or empty. In this instance UserEncryptionMethod contains WEP(2) by default. And when EncryptionMethod contains WEP(2), keys must contain value");
            }

         
            // KeyIndex is assigned first, so an index above 3 fails with the setter's range
            // message. The next check needs keys[keyIndex] to exist and be non-empty, so two keys
            // with index 3 throw here. Its length test runs before the cast-and-index, which keeps
            // the lookup in range.
            KeyIndex = keyIndex;
            if (keyIndex >= keys.Count || string.IsNullOrEmpty(keys[(int)keyIndex]))
            {
                throw new ManageabilityIllegalInputException("KeyIndex \"" + keyIndex + "\" is not valid. Keys[" + keyIndex + "] cannot be null or empty");
            }
            AuthenticationMethod = UserAuthenticationMethod.OpenSystem;
            EncryptionMethod = UserEncryptionMethod.WEP;
            // Keys is assigned last, after the index check has used the caller's list as given, so
            // the key length checks and ASCII-to-hex conversion happen here.
            Keys = keys;
        }

        /// <summary>
        /// Builds either an open profile with no encryption, when called with OpenSystem, None and
        /// a null passphrase, or a WPA or WPA2 PSK profile from a passphrase.
        /// </summary>
        public UserProfile(string profileName, UserAuthenticationMethod authenticationMethod, UserEncryptionMethod encryptionMethod,
            string pskPassphrase) : base(profileName)
        {
            // Any other combination enters the checks, including OpenSystem and None with an empty
            // passphrase, which then fails the TKIP or CCMP check.
            if (authenticationMethod != UserAuthenticationMethod.OpenSystem || encryptionMethod != UserEncryptionMethod.None || pskPassphrase != null)
            {
                if (encryptionMethod == UserEncryptionMethod.Unknown)
                {
                    throw new ManageabilityIllegalInputException("UserEncryptionMethod cannot be Unknown");
                }

                // A non-empty passphrase requires WPA_PSK or WPA2_PSK.
                if (UserAuthenticationMethod.WPA_PSK != authenticationMethod &&
                UserAuthenticationMethod.WPA2_PSK != authenticationMethod &&
                !string.IsNullOrEmpty(pskPassphrase))
                {
                    throw new ManageabilityIllegalInputException("When inserting pskPassphrase, AuthenticationMethod must contain WPA_PSK(4) or WPA2_PSK(6)");
                }
                if (UserEncryptionMethod.CCMP != encryptionMethod && UserEncryptionMethod.TKIP != encryptionMethod)
                {
                    throw new ManageabilityIllegalInputException("When AuthenticationMethod \"" + authenticationMethod + "\" is specified, EncryptionMethod must contain TKIP(3) or CCMP(4)");
                }
                // An empty passphrase is rejected here, so every profile that reaches the
                // assignment below passes a non-empty passphrase through the PSKPassphrase setter
                // and ValidatePSKPassphrase.
                if (string.IsNullOrEmpty(pskPassphrase))
                {
                    throw new ManageabilityIllegalInputException("When AuthenticationMethod \"" + authenticationMethod + "\" is specified, PSKPassphrase and PSKValue should not both be null");
                }
                PSKPassphrase = pskPassphrase;
            }
            AuthenticationMethod = authenticationMethod;
            EncryptionMethod = encryptionMethod;
        }

        /// <summary>
        /// Takes the same shapes as the passphrase constructor but with a raw pre-shared key; here
        /// the Unknown encryption check runs before the open-profile test.
        /// </summary>
        public UserProfile(string profileName, UserAuthenticationMethod authenticationMethod, UserEncryptionMethod encryptionMethod,
            byte[] pskValue) : base(profileName)
        {
            if (encryptionMethod == UserEncryptionMethod.Unknown)
            {
                throw new ManageabilityIllegalInputException("UserEncryptionMethod cannot be Unknown");
            }
            if (authenticationMethod != UserAuthenticationMethod.OpenSystem || encryptionMethod != UserEncryptionMethod.None || pskValue != null)
            {
                // A non-empty key requires WPA_PSK or WPA2_PSK. An empty array passes this check
                // but is later refused by the PSKValue setter because its length is not 32.
                if (UserAuthenticationMethod.WPA_PSK != authenticationMethod &&
                UserAuthenticationMethod.WPA2_PSK != authenticationMethod &&
                pskValue != null && pskValue.Length != 0)
                {
                    throw new ManageabilityIllegalInputException("When inserting PSKValue, AuthenticationMethod must contain WPA_PSK(4) or WPA2_PSK(6)");
                }
                if (UserEncryptionMethod.CCMP != encryptionMethod && UserEncryptionMethod.TKIP != encryptionMethod)
                {
                    throw new ManageabilityIllegalInputException("When AuthenticationMethod \"" + authenticationMethod +
                                                                   "\" is specified, EncryptionMethod must contain TKIP(3) or CCMP(4)");
                }
                // Only null is refused here; the 32-byte length rule is enforced by the PSKValue
                // setter on the next assignment.
                if (pskValue == null)
                {
                    throw new ManageabilityIllegalInputException("When AuthenticationMethod \"" + authenticationMethod +
                                                           "\" is specified, PSKPassphrase and PSKValue should not both be null.");
                }
                PSKValue = pskValue;
            }
            AuthenticationMethod = authenticationMethod;
            EncryptionMethod = encryptionMethod;
        }
    }
}
