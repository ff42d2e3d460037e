// A plain in-memory stand-in for an Intel AMT machine's System Defense firmware, for the tests and the example.
// It is built with the version, interfaces and limits a caller gives it, stores what it is sent and hands it back,
// and holds no rule of the library's. Its counters stay as set until CountPackets adds to one, as traffic would.
using System.Collections.Generic;
using Intel.Manageability.Impl;
using Intel.Manageability.SystemDefense;

namespace Intel.Manageability.Stubs
{
    public class StandInAMTDevice : IAMTDevice
    {
        private readonly Dictionary<uint, string> policies = new Dictionary<uint, string>();
        private readonly Dictionary<(NetworkInterface, EnablingSource), uint> enabledPolicies = new Dictionary<(NetworkInterface, EnablingSource), uint>();
        private readonly Dictionary<(NetworkInterface, int), uint> counters = new Dictionary<(NetworkInterface, int), uint>();
        private readonly uint wiredFiltersPerPolicy;
        private readonly uint wirelessFiltersPerPolicy;
        private uint nextHandle = 1;

        public StandInAMTDevice(string version, NetworkInterface networkInterfaces, uint maxSupportedPolicies, uint maxSupportedFilters,
            uint wiredFiltersPerPolicy, uint wirelessFiltersPerPolicy)
        {
            Version = version;
            NetworkInterfaces = networkInterfaces;
            MaxSupportedPolicies = maxSupportedPolicies;
            MaxSupportedFilters = maxSupportedFilters;
            this.wiredFiltersPerPolicy = wiredFiltersPerPolicy;
            this.wirelessFiltersPerPolicy = wirelessFiltersPerPolicy;
        }

        public string Version { get; private set; }
        public NetworkInterface NetworkInterfaces { get; private set; }
        public uint MaxSupportedPolicies { get; private set; }
        public uint MaxSupportedFilters { get; private set; }

        public uint GetMaxFiltersPerPolicy(NetworkInterface networkInterface)
        {
            return networkInterface == NetworkInterface.Wired ? wiredFiltersPerPolicy : wirelessFiltersPerPolicy;
        }

        public uint AddPolicy(string policyXml)
        {
            policies.Add(nextHandle, policyXml);
            return nextHandle++;
        }

        public void ReplacePolicy(uint handle, string policyXml)
        {
            policies[handle] = policyXml;
        }

        public void RemovePolicy(uint handle)
        {
            policies.Remove(handle);
        }

        public IDictionary<uint, string> GetPolicies()
        {
            return new Dictionary<uint, string>(policies);
        }

        public uint? GetEnabledPolicy(NetworkInterface networkInterface, EnablingSource source)
        {
            uint handle;
            return enabledPolicies.TryGetValue((networkInterface, source), out handle) ? handle : (uint?)null;
        }

        public void SetEnabledPolicy(NetworkInterface networkInterface, EnablingSource source, uint? handle)
        {
            if (handle == null)
            {
                enabledPolicies.Remove((networkInterface, source));
            }
            else
            {
                enabledPolicies[(networkInterface, source)] = handle.Value;
            }
        }

        public uint GetFilterCounter(NetworkInterface networkInterface, int filterIndex)
        {
            uint count;
            counters.TryGetValue((networkInterface, filterIndex), out count);
            return count;
        }

        public void ResetCounters(NetworkInterface networkInterface)
        {
            foreach ((NetworkInterface, int) key in new List<(NetworkInterface, int)>(counters.Keys))
            {
                if (key.Item1 == networkInterface)
                {
                    counters.Remove(key);
                }
            }
        }

        /// <summary>Counts packets that a filter of the active policy on an interface matched, as traffic would</summary>
        public void CountPackets(NetworkInterface networkInterface, int filterIndex, uint packets)
        {
            counters[(networkInterface, filterIndex)] = GetFilterCounter(networkInterface, filterIndex) + packets;
        }
    }
}
