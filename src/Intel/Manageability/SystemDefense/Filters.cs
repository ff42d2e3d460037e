/*
 * Defines the filters that a policy holds, with value equality so that policies can compare and
 * hash their filter lists. UserFilter compares the concrete type and the direction, and TCPFilter
 * adds both flag sets on top of that check. Both hashes fold in the same fields with a
 * multiply-and-xor step. XmlInclude lets the XML serializer write and read a TCPFilter wherever a
 * UserFilter is declared, as in Policy.Filters.
 */
using System.Xml.Serialization;

namespace Intel.Manageability.SystemDefense
{
    /// <summary>The base of all System Defense filters</summary>
    public abstract class Filter
    {
    }

    /// <summary>A filter that a policy holds, matching packets in one or both directions</summary>
    [XmlInclude(typeof(TCPFilter))]
    public class UserFilter : Filter
    {
        private const int PRIME_NUMBER = 397;

        public FilterDirection Direction { get; set; }

        /// <summary>
        /// The copy is shallow, and every field shown is an enum, so the copy shares no state with
        /// the original.
        /// </summary>
        public UserFilter Clone()
        {
            return (UserFilter)MemberwiseClone();
        }

        public virtual bool Equals(UserFilter other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Comparing the concrete types keeps a UserFilter from equalling a TCPFilter with the
            // same direction, and keeps Equals symmetric between the two.
            return other.GetType() == GetType() && other.Direction == Direction;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (GetType().GetHashCode() * PRIME_NUMBER) ^ Direction.GetHashCode();
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as UserFilter);
        }

        public static bool operator ==(UserFilter left, UserFilter right)
        {
            // The static object.Equals returns true for two nulls and false for a single null, and
            // only then calls the overridden Equals.
            return Equals(left, right);
        }

        public static bool operator !=(UserFilter left, UserFilter right)
        {
            return !Equals(left, right);
        }
    }

    /// <summary>A filter on TCP packets by the flags that are set and the flags that are not</summary>
    public class TCPFilter : UserFilter
    {
        private const int PRIME_NUMBER = 397;

        public TCPFlag FlagsOn { get; set; }
        public TCPFlag FlagsOff { get; set; }

        public override bool Equals(UserFilter other)
        {
            TCPFilter tcpFilter = other as TCPFilter;
            // base.Equals returns false for null or for a different type, and && stops there, so
            // the cast is never null when the flags are compared.
            return base.Equals(other) && tcpFilter.FlagsOn == FlagsOn && tcpFilter.FlagsOff == FlagsOff;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = base.GetHashCode();
                // The flags are folded in one after another through multiply-and-xor, so each
                // field's position in the sequence affects the result.
                result = (result * PRIME_NUMBER) ^ FlagsOn.GetHashCode();
                result = (result * PRIME_NUMBER) ^ FlagsOff.GetHashCode();
                return result;
            }
        }
    }
}
