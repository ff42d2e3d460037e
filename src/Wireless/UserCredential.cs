/*
 * A user name with an optional password and domain, compared by value. All three strings must
 * match exactly, and a null field matches only null. The hash mixes the three fields in a fixed
 * order, so equal credentials hash alike.
 */
namespace HLAPI.Wireless
{
    public class UserCredential
    {
        private const int PRIME_NUMBER = 397;

        public string UserName { get; internal set; }
        public string Password { get; internal set; }
        public string Domain { get; internal set; }

        public bool Equals(UserCredential other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // string == is ordinal and case-sensitive, so "Admin" and "admin" differ.
            return other.UserName == UserName
                && other.Password == Password
                && other.Domain == Domain;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Null fields add 0, so a credential with only a user name hashes to that name's
                // hash times 397 squared, computed unchecked.
                int result = UserName != null ? UserName.GetHashCode() : 0;
                result = (result * PRIME_NUMBER) ^ (Password != null ? Password.GetHashCode() : 0);
                result = (result * PRIME_NUMBER) ^ (Domain != null ? Domain.GetHashCode() : 0);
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
            // This is an exact type check, so an instance of a subclass never equals a
            // UserCredential through this method.
            if (obj.GetType() != typeof (UserCredential))
            {
                return false;
            }
            return Equals((UserCredential) obj);
        }

        public static bool operator ==(UserCredential left, UserCredential right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(UserCredential left, UserCredential right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Password and Domain stay null, so this credential equals a three-argument one only when
        /// that one was also given nulls for both.
        /// </summary>
        public UserCredential(string userName)
        {
            UserName = userName;
        }

        public UserCredential(string userName, string password, string domain)
        {
            UserName = userName;
            Password = password;
            Domain = domain;
        }
    }
}
