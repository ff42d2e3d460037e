/*
 * Lists the supported administrator encryption and authentication methods as two lists that only
 * this assembly can set, and gives the struct value equality. Lists match regardless of element
 * order, and the hash combines Utils.ElementsHashCode of each list. The operators and the object
 * overload of Equals all end in the typed Equals.
 */
using System;
using System.Collections.Generic;
using Intel.Manageability.Utils;

namespace HLAPI.Wireless
{
    public struct AdminCapabilities
    {
        private const int PRIME_NUMBER = 397;

        public List<AdminEncryptionMethod> SupportedEncryptionMethods { get; internal set; }
        public List<AdminAuthenticationMethod> SupportedAuthenticationMethods { get; internal set; }
        /// <summary>
        /// For each list, the same reference or both null counts as equal, and one null side or
        /// different counts as unequal. Otherwise every element of other must appear in this list,
        /// so [A, B] equals [B, A].
        /// </summary>
        public bool Equals(AdminCapabilities other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (!ReferenceEquals(SupportedEncryptionMethods, other.SupportedEncryptionMethods))
            {
                if (SupportedEncryptionMethods == null ^ other.SupportedEncryptionMethods == null)
                {
                    return false;
                }
                // Without this count check [A] would equal [A, B], since the loop only looks up
                // other's elements here.
                if (SupportedEncryptionMethods.Count != other.SupportedEncryptionMethods.Count)
                {
                    return false;
                }

                foreach (AdminEncryptionMethod element in other.SupportedEncryptionMethods)
                {
                    if (!SupportedEncryptionMethods.Contains(element))
                    {
                        return false;
                    }
                }
            }
            if (!ReferenceEquals(SupportedAuthenticationMethods, other.SupportedAuthenticationMethods))
            {
                if (SupportedAuthenticationMethods == null ^
                    other.SupportedAuthenticationMethods == null)
                {
                    return false;
                }
                if (SupportedAuthenticationMethods.Count != other.SupportedAuthenticationMethods.Count)
                {
                    return false;
                }
                foreach (AdminAuthenticationMethod element in other.SupportedAuthenticationMethods)
                {
                    if (!SupportedAuthenticationMethods.Contains(element))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Authentication methods are hashed first, and the running value is multiplied by 397
        /// before the encryption methods' hash is xored in; unchecked lets the product wrap.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int result = Utils.ElementsHashCode(SupportedAuthenticationMethods);
                result = (result*PRIME_NUMBER) ^ Utils.ElementsHashCode(SupportedEncryptionMethods);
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
            // A boxed value of any other type, including UserCapabilities, is unequal even when
            // its lists look alike.
            if (obj.GetType() != typeof (AdminCapabilities))
            {
                return false;
            }
            return Equals((AdminCapabilities) obj);
        }

        /// <summary>
        /// object.Equals boxes both operands and calls the Equals(object) override, which unboxes
        /// and runs the typed comparison.
        /// </summary>
        public static bool operator ==(AdminCapabilities left, AdminCapabilities right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(AdminCapabilities left, AdminCapabilities right)
        {
            return !Equals(left, right);
        }
    }

}
