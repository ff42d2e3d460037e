/*
 * Enumerations shared by the System Defense types. TCPFlag and NetworkInterface are bit flags that
 * can be combined; the others each name a single choice.
 */
using System;

namespace Intel.Manageability.SystemDefense
{
    public enum FilterDirection
    {
        Incoming,
        Outgoing,
        /// <summary>
        /// A Both filter counts as two filters when a policy is checked against the AMT's
        /// per-policy limit.
        /// </summary>
        Both
    }

    /// <summary>The bits of the TCP header's flags</summary>
    [Flags]
    public enum TCPFlag
    {
        FIN = 1,
        SYN = 2,
        RST = 4,
        PSH = 8,
        ACK = 16,
        URG = 32,
        ECNE = 64,
        CWR = 128,
        /// <summary>
        /// SystemDefenseEOI reports this flag as unsupported.
        /// </summary>
        NS = 256
    }

    public enum AntiSpoofingSupport
    {
        Off,
        On,
        OnWithEventOnMatch,
        OnWithoutCountingOrEventOnMatch
    }

    [Flags]
    public enum NetworkInterface
    {
        /// <summary>
        /// Each value is a single bit, so SplitNetworkInterface can break a combination into
        /// separate interfaces.
        /// </summary>
        Wired = 1,
        Wireless = 2
    }

    public enum EnablingSource
    {
        User,
        Default
    }

    public enum SDFailures
    {
        PolicyAppearesMoreThanOnce,
        PolicyNotChanged,
        PolicyNotFound,
        AMTCapabilitiesLimitation,
        NotSupported,
        NetworkInterfaceNotFound
    }
}
