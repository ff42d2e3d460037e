/*
 * A named set of filters plus an anti-spoofing setting, serialized to XML to travel to and from
 * the AMT. Equality ignores ID and treats Filters like a set: the name, the anti-spoofing setting
 * and the count must match, and each filter of the other policy must be found in this one.
 * GetHashCode agrees with this by hashing the distinct filters in any order through
 * ElementsHashCode.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Intel.Manageability.SystemDefense
{
    /// <summary>A System Defense policy: a named set of filters</summary>
    public class Policy
    {
        private const int PRIME_NUMBER = 397;

        public string Name { get; set; }
        public Collection<UserFilter> Filters { get; set; }
        public AntiSpoofingSupport antiSpoofingSupport { get; set; }

        /// <summary>The handle the AMT keeps the policy under, set when it is read from the AMT</summary>
        [XmlIgnore]
        public uint ID { get; internal set; }

        /// <summary>
        /// Starting with an empty list lets callers add filters at once; XmlSerializer also needs
        /// this parameterless constructor.
        /// </summary>
        public Policy()
        {
            Filters = new Collection<UserFilter>();
        }

        public bool Equals(Policy other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (other.Name != Name || other.antiSpoofingSupport != antiSpoofingSupport)
            {
                return false;
            }
            // Two policies that share one list instance are equal on filters without checking the
            // elements.
            if (!ReferenceEquals(Filters, other.Filters))
            {
                // Two null lists were already caught by ReferenceEquals above, so this xor catches
                // exactly one null; after it, both lists are non-null.
                if (Filters == null ^ other.Filters == null)
                {
                    return false;
                }
                // Equal counts plus containment means lists that hold the same filters with
                // different repeats compare equal, such as A, A, B against A, B, B.
                if (Filters.Count != other.Filters.Count)
                {
                    return false;
                }
                foreach (UserFilter element in other.Filters)
                {
                    // Contains uses the filters' own Equals, so matching goes by type, direction
                    // and flags, not by reference.
                    if (!Filters.Contains(element))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = Name != null ? Name.GetHashCode() : 0;
                result = (result * PRIME_NUMBER) ^ antiSpoofingSupport.GetHashCode();
                // The distinct-element hash ignores both order and repeats, which matches the
                // set-like comparison in Equals.
                result = (result * PRIME_NUMBER) ^ Utils.Utils.ElementsHashCode(Filters);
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
            // This is an exact type check, so an instance of a subclass never equals a Policy
            // through this method.
            if (obj.GetType() != typeof (Policy))
            {
                return false;
            }
            return Equals((Policy) obj);
        }

        public static bool operator ==(Policy left, Policy right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Policy left, Policy right)
        {
            return !Equals(left, right);
        }
    }
}
