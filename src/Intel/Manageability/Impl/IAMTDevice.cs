using System.Collections.Generic;
using Intel.Manageability.SystemDefense;

namespace Intel.Manageability.Impl
{
    /// <summary>What the SDK needs of an AMT machine's firmware: the place where a network transport sits</summary>
    public interface IAMTDevice
    {
        /// <summary>The AMT release, such as "6.0"</summary>
        string Version { get; }

        /// <summary>The network interfaces the machine has</summary>
        NetworkInterface NetworkInterfaces { get; }

        /// <summary>
        /// The limits that GetGeneralCapabilities reports, passed on unchanged.
        /// </summary>
        uint MaxSupportedPolicies { get; }
        uint MaxSupportedFilters { get; }

        /// <summary>How many filters one enabled policy may hold on an interface</summary>
        uint GetMaxFiltersPerPolicy(NetworkInterface networkInterface);

        /// <summary>Stores a policy, given as XML text, and returns its handle</summary>
        uint AddPolicy(string policyXml);
        /// <summary>
        /// The handle stays the same, so SystemDefenseEOI keeps using it as the cache key.
        /// </summary>
        void ReplacePolicy(uint handle, string policyXml);
        /// <summary>
        /// SystemDefenseEOI clears every enablement of the handle, on each interface and source,
        /// before it calls this.
        /// </summary>
        void RemovePolicy(uint handle);

        /// <summary>All the policies, as XML text by handle</summary>
        IDictionary<uint, string> GetPolicies();

        /// <summary>The handle of the policy enabled on an interface from a source, null where none is</summary>
        uint? GetEnabledPolicy(NetworkInterface networkInterface, EnablingSource source);

        /// <summary>Enables a policy on an interface from a source, or clears it with null</summary>
        void SetEnabledPolicy(NetworkInterface networkInterface, EnablingSource source, uint? handle);

        /// <summary>The packets that a filter of the active policy on an interface matched, by the filter's index</summary>
        uint GetFilterCounter(NetworkInterface networkInterface, int filterIndex);

        /// <summary>Sets the counters of an interface back to 0</summary>
        void ResetCounters(NetworkInterface networkInterface);
    }
}
