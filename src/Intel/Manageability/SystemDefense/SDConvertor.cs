using System.Collections.ObjectModel;

namespace Intel.Manageability.SystemDefense
{
    internal static class SDConvertor
    {
        /// <summary>Splits a value into its set bits, each as its own NetworkInterface, undefined bits too</summary>
        internal static Collection<NetworkInterface> SplitNetworkInterface(NetworkInterface networkInterface)
        {
            Collection<NetworkInterface> result = new Collection<NetworkInterface>();
            // bit walks all 32 positions and stops when the shift carries it out to 0. For
            // example, 3 gives Wired then Wireless, and 0 gives an empty list.
            for (int bit = 1; bit != 0; bit <<= 1)
            {
                if (((int)networkInterface & bit) != 0)
                {
                    result.Add((NetworkInterface)bit);
                }
            }
            return result;
        }
    }
}
