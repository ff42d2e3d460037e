/*
 * Copies an application name into a fixed 16-byte ASCII buffer for derived classes, cutting longer
 * names short and leaving any unused trailing bytes zero.
 */
using System.Text;

namespace HLAPI.Implementation.EOI_Implementation
{
    abstract class SharedFunctions
    {
        protected static byte[] ConvertApplicationNameToByteArray(string applicationName)
        {
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            byte[] result = new byte[16];
            byte[] appNameBytes = asciiEncoding.GetBytes(applicationName);
            // The loop stops at the shorter array, so a 20-character name keeps its first 16
            // bytes.
            for (int i =0; i < appNameBytes.Length && i < result.Length; i++)
            {
                result[i] = appNameBytes[i];
            }
            return result;
        }
    }
}
