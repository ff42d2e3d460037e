/*
 * Holds a protected access credential as raw bytes and compares by content. Two PACs are equal
 * when both arrays are null or both hold the same bytes in the same order. The hash folds in every
 * byte in order, so equal contents give equal hashes.
 */
using Intel.Manageability.Utils;

namespace HLAPI.Wireless
{
    public class PAC
    {
        private const int PRIME_NUMBER = 397;

        /// <summary>
        /// The constructor stores the array reference it is given, so later changes to that array
        /// change both equality and the hash.
        /// </summary>
        public byte[] ProtectedAccessCredential { get; internal set; }

        public bool Equals(PAC other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return Utils.ByteArrayCompare(other.ProtectedAccessCredential, ProtectedAccessCredential);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = 0;
                // A null array and an empty array both hash to 0, although they do not compare
                // equal.
                if (ProtectedAccessCredential != null)
                {
                    foreach (byte element in ProtectedAccessCredential)
                    {
                        // Example: the bytes 1 then 2 give (0 * 397 ^ 1) * 397 ^ 2 = 397 ^ 2 =
                        // 399.
                        result = (result * PRIME_NUMBER) ^ element;
                    }
                }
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
            // This is an exact type check, so an instance of a subclass never equals a PAC through
            // this method.
            if (obj.GetType() != typeof (PAC))
            {
                return false;
            }
            return Equals((PAC) obj);
        }

        public static bool operator ==(PAC left, PAC right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(PAC left, PAC right)
        {
            return !Equals(left, right);
        }

        public PAC(byte[] protectedAccessCredential)
        {
            ProtectedAccessCredential = protectedAccessCredential;
        }
    }
}
