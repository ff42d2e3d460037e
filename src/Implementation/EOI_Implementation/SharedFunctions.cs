using System.Text;
using System.Web;
using System.Xml.Serialization;

namespace HLAPI.Implementation.EOI_Implementation
{
    abstract class SharedFunctions
    {
        protected static byte[] ConvertApplicationNameToByteArray(string applicationName)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
            byte[] result = new byte[16];
            byte[] appNameBytes = asciiEncoding.GetBytes(applicationName);
            for (int i =0; i < appNameBytes.Length && i < result.Length; i++)
            {
                result[i] = appNameBytes[i];
            }
            return result;
        }
    }
}
