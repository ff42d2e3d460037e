namespace Intel.Manageability.SystemDefense
{
    /// <summary>The number of packets that one filter matched, as the AMT counted them</summary>
    public class PolicyStatistics
    {
        public uint MatchedPackets { get; internal set; }

        /// <summary>
        /// Only this assembly creates these, each from a device counter.
        /// </summary>
        internal PolicyStatistics(uint matchedPackets)
        {
            MatchedPackets = matchedPackets;
        }
    }
}
