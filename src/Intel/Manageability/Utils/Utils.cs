using System;
using System.Collections.Generic;
using System.Linq;

namespace Intel.Manageability.Utils
{
    public static class Utils
    {
        /// <summary>Checks if two byte arrays hold the same bytes</summary>
        /// <returns>True if both are null or both hold the same bytes</returns>
        public static bool ByteArrayCompare(byte[] a, byte[] b)
        {
            // True when both are null, false when only one is.
            if (a == null || b == null)
            {
                return a == b;
            }
            if (a.Length != b.Length)
            {
                return false;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Hashes the distinct elements of a list whatever their order, as the types that hold lists compare them</summary>
        /// <returns>0 for a null list</returns>
        public static int ElementsHashCode<T>(IEnumerable<T> elements)
        {
            int result = 0;
            if (elements != null)
            {
                // XOR ignores order, and Distinct counts duplicates once, so [a, b, a] hashes like
                // [b, a]. Null elements add 0.
                foreach (T element in elements.Distinct())
                {
                    result ^= element != null ? element.GetHashCode() : 0;
                }
            }
            return result;
        }

        /// <summary>Compares two dotted numeric versions part by part, a missing part counting as 0</summary>
        /// <returns>Negative if a is lower than b, 0 if they are equal, positive if a is higher</returns>
        public static int CompareVersions(string a, string b)
        {
            // Parts are split on dots and parsed as integers: "3.10" is above "3.2", "6" equals
            // "6.0", and a non-numeric part makes int.Parse throw.
            string[] aParts = a.Split('.');
            string[] bParts = b.Split('.');
            for (int i = 0; i < Math.Max(aParts.Length, bParts.Length); i++)
            {
                int aPart = i < aParts.Length ? int.Parse(aParts[i]) : 0;
                int bPart = i < bParts.Length ? int.Parse(bParts[i]) : 0;
                if (aPart != bPart)
                {
                    return aPart.CompareTo(bPart);
                }
            }
            return 0;
        }
    }
}
