/*
 * Describes which 802.1X port types, authentication protocols, encryption methods and
 * authentication methods are supported, as four lists that only this assembly can set. Equality
 * compares each list without regard to element order. The hash code combines a per-list hash from
 * Utils.ElementsHashCode with multiply-and-xor steps. The typed Equals does the real work, and the
 * object overload and both operators end in it, so a list added to one of Equals or GetHashCode
 * must be added to the other as well.
 */
using System;
using System.Collections.Generic;
using Intel.Manageability.Utils;

namespace HLAPI.Wireless
{
    /// <summary>
    /// As a struct, a default instance has all four lists null, and Equals treats two null lists as
    /// matching.
    /// </summary>
    public struct Admin1XCapabilities 
    {
        /// <summary>
        /// Multiplier applied to the running result before each further list hash is xored in by
        /// GetHashCode.
        /// </summary>
        private const int PRIME_NUMBER = 397;

        public List<PortType> SupportedPortTypes { get; internal set; }
        public List<AuthenticationProtocol> SupportedAuthenticationProtocols { get; internal set; }
        public List<AdminEncryptionMethod> SupportedEncryptionMethods { get; internal set; }
        public List<Admin1XAuthenticationMethod> SupportedAuthenticationMethods { get; internal set; }

        /// <summary>
        /// Each list goes through the same four steps: a shared or both-null list matches at once,
        /// one null side fails, differing counts fail, and otherwise every element of other must be
        /// found in this list. For example, [A, B] and [B, A] compare equal because only count and
        /// membership are checked.
        /// </summary>
        public bool Equals(Admin1XCapabilities other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (!ReferenceEquals(SupportedAuthenticationMethods, other.SupportedAuthenticationMethods))
            {
                // Exclusive-or is true only when exactly one side is null; the both-null case was
                // already accepted by ReferenceEquals above, so past this check neither list is
                // null.
                if (SupportedAuthenticationMethods == null ^
                    other.SupportedAuthenticationMethods == null)
                {
                    return false;
                }
                // The counts must match before the membership loop, otherwise [A] would equal [A,
                // B], since the loop only looks for other's elements in this list.
                if (SupportedAuthenticationMethods.Count != other.SupportedAuthenticationMethods.Count)
                {
                    return false;
                }
                // List.Contains uses the element type's default equality and scans this list
                // linearly for every element of other.
                foreach (Admin1XAuthenticationMethod element in other.SupportedAuthenticationMethods)
                {
                    if (!SupportedAuthenticationMethods.Contains(element))
                    {
                        return false;
                    }
                }
            }
            if (!ReferenceEquals(SupportedAuthenticationProtocols, other.SupportedAuthenticationProtocols))
            {
                if (SupportedAuthenticationProtocols == null ^
                    other.SupportedAuthenticationProtocols == null)
                {
                    return false;
                }
                if (SupportedAuthenticationProtocols.Count !=
                    other.SupportedAuthenticationProtocols.Count)
                {
                    return false;
                }
                foreach (AuthenticationProtocol element in other.SupportedAuthenticationProtocols)
                {
                    if (!SupportedAuthenticationProtocols.Contains(element))
                    {
                        return false;
                    }
                }
            }
            if (!ReferenceEquals(SupportedEncryptionMethods, other.SupportedEncryptionMethods))
            {
                if (SupportedEncryptionMethods == null ^ other.SupportedEncryptionMethods == null)
                {
                    return false;
                }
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
            if (!ReferenceEquals(SupportedPortTypes, other.SupportedPortTypes))
            {
                if (SupportedPortTypes == null ^ other.SupportedPortTypes == null)
                {
                    return false;
                }
                if (SupportedPortTypes.Count != other.SupportedPortTypes.Count)
                {
                    return false;
                }
                foreach (PortType element in other.SupportedPortTypes)
                {
                    if (!SupportedPortTypes.Contains(element))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// unchecked lets the products wrap on overflow instead of throwing. The order is fixed:
        /// authentication methods first, then protocols, encryption methods and port types, each
        /// step multiplying the running result by 397 before xoring in the next list hash.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int result = Utils.ElementsHashCode(SupportedAuthenticationMethods);
                result = (result*PRIME_NUMBER) ^ Utils.ElementsHashCode(SupportedAuthenticationProtocols);
                result = (result*PRIME_NUMBER) ^ Utils.ElementsHashCode(SupportedEncryptionMethods);
                result = (result*PRIME_NUMBER) ^ Utils.ElementsHashCode(SupportedPortTypes);
                return result;
            }
        }

        /// <summary>
        /// Rejects null and any object whose runtime type is not exactly this struct, such as a
        /// boxed AdminCapabilities, before unboxing for the typed comparison.
        /// </summary>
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
            if (obj.GetType() != typeof (Admin1XCapabilities))
            {
                return false;
            }
            return Equals((Admin1XCapabilities) obj);
        }

        /// <summary>
        /// The static object.Equals boxes both operands and dispatches to the Equals(object)
        /// override above, which unboxes and runs the typed Equals.
        /// </summary>
        public static bool operator ==(Admin1XCapabilities left, Admin1XCapabilities right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Admin1XCapabilities left, Admin1XCapabilities right)
        {
            return !Equals(left, right);
        }
    }

}
