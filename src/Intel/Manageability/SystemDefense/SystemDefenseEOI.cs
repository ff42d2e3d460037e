/*
 * Carries out System Defense operations for one AMT instance through its IAMTDevice. Policies are
 * stored on the device as XML-serialized Policy objects under numeric handles. The class reads the
 * whole handle-to-XML map once into a sorted cache, then updates that cache itself after each add,
 * replace or remove. Names are not unique on the device, so a lookup by name deserializes every
 * cached entry. Interface arguments may combine Wired and Wireless, and the methods that write per
 * interface first split them into single bits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;
using Intel.Manageability.Exceptions;
using Intel.Manageability.Impl;

namespace Intel.Manageability.SystemDefense
{
    /// <summary>System Defense on the AMT device of an instance; policies cross the device as XML text</summary>
    internal class SystemDefenseEOI : Impl.BaseImpl, ISystemDefenseInternal, IDisposable
    {
        /// <summary>
        /// Used in place of the generic message when the missing interface is the wired one.
        /// </summary>
        private const string WIRED_DOES_NOT_EXIST = "The wired interface doesn't exist in a lan-less machine.";
        /// <summary>
        /// One serializer for Policy, built once and shared across instances; through the
        /// XmlInclude on UserFilter it also handles TCPFilter.
        /// </summary>
        private static readonly XmlSerializer policySerializer = new XmlSerializer(typeof(Policy));
        /// <summary>
        /// Both enabling slots, so that RemovePolicy can clear a deleted handle from the user slot
        /// and the default slot alike.
        /// </summary>
        private static readonly EnablingSource[] sources = { EnablingSource.User, EnablingSource.Default };

        private readonly IAMTDevice device;
        // the device's policies as XML text by handle, read once and kept until ResetPolicies
        private SortedDictionary<uint, string> policies;

        public SystemDefenseEOI(Impl.AMTInstanceManager amtInstanceMng)
            : base(amtInstanceMng)
        {
            // The device is captured once here, while the version and address are still read
            // through the instance manager by BaseImpl.
            device = amtInstanceMng.Device;
        }

        public void ResetPolicies()
        {
            // The next access to Policies reloads everything from the device, which picks up
            // changes made outside this object.
            policies = null;
        }

        public Collection<Policy> GetAllPolicies()
        {
            Collection<Policy> result = new Collection<Policy>();
            // Policies is sorted by handle, so the result comes back in ascending handle order.
            foreach (KeyValuePair<uint, string> entry in Policies)
            {
                result.Add(ToPolicy(entry.Key));
            }
            return result;
        }

        public Policy GetPolicy(string policyName)
        {
            return ToPolicy(GetHandle(policyName, "GetPolicy"));
        }

        public void CreateOrUpdatePolicy(Policy policy)
        {
            StringWriter writer = new StringWriter();
            // The XML written here is both what the device stores and what ToPolicy later reads
            // back; ID is left out because of XmlIgnore.
            policySerializer.Serialize(writer, policy);
            string policyXml = writer.ToString();
            Collection<uint> handles = FindHandles(policy.Name);
            uint handle;
            // An existing name is replaced under its lowest handle, which keeps that handle, and
            // any other handles with the same name stay as they are. A new name gets a handle from
            // the device.
            if (handles.Count > 0)
            {
                handle = handles[0];
                device.ReplacePolicy(handle, policyXml);
            }
            else
            {
                handle = device.AddPolicy(policyXml);
            }
            // The cache now holds exactly the text sent to the device, so no reload is needed.
            Policies[handle] = policyXml;
        }

        public void DeletePolicy(string policyName, bool forceDeleteAll)
        {
            Collection<uint> handles = FindHandles(policyName);
            if (handles.Count == 0)
            {
                throw PolicyNotFound("Policy " + policyName + " was not found", "DeletePolicy", policyName);
            }
            // With duplicates and no force, nothing is deleted; for example, two handles named "P"
            // throw PolicyAppearesMoreThanOnce.
            if (handles.Count > 1 && !forceDeleteAll)
            {
                throw new ManageabilitySystemDefenseException("Policy " + policyName + " appears " + handles.Count + " times in the AMT", "DeletePolicy", MachineAddress, SDFailures.PolicyAppearesMoreThanOnce, "Set forceDeleteAll to delete them all", policyName);
            }
            foreach (uint handle in handles)
            {
                RemovePolicy(handle);
            }
        }

        public void DeletePolicy(uint policyID)
        {
            if (!Policies.ContainsKey(policyID))
            {
                // A lookup by ID has no policy name to report, so none is passed.
                throw PolicyNotFound("Policy with ID " + policyID + " was not found", "DeletePolicy", string.Empty);
            }
            RemovePolicy(policyID);
        }

        public void DeleteAllPolicies()
        {
            // The keys are copied first because RemovePolicy removes from this same dictionary,
            // and changing it during enumeration would throw.
            foreach (uint handle in new List<uint>(Policies.Keys))
            {
                RemovePolicy(handle);
            }
        }

        public GeneralSystemDefenseCapabilities GetGeneralCapabilities()
        {
            GeneralSystemDefenseCapabilities capabilities = new GeneralSystemDefenseCapabilities();
            capabilities.MaxSupportedPolicies = device.MaxSupportedPolicies;
            capabilities.MaxSupportedFilters = device.MaxSupportedFilters;
            return capabilities;
        }

        public NetworkInterface GetEnabledNetworkInterfaces()
        {
            return device.NetworkInterfaces;
        }

        public void CheckNetworkInterface(NetworkInterface networkInterface)
        {
            // Each requested bit must exist on the device, checked from the lowest bit up. For
            // example, Wired | Wireless on a machine with only Wireless fails on Wired with the
            // lan-less message.
            foreach (NetworkInterface ifc in SDConvertor.SplitNetworkInterface(networkInterface))
            {
                if ((device.NetworkInterfaces & ifc) == 0)
                {
                    // An undefined bit has no name, so ToString gives its number.
                    string message = ifc == NetworkInterface.Wired ? WIRED_DOES_NOT_EXIST : "The " + ifc.ToString().ToLower() + " interface doesn't exist in " + MachineAddress + ".";
                    throw new ManageabilitySystemDefenseException(message, "CheckNetworkInterface", MachineAddress, SDFailures.NetworkInterfaceNotFound, string.Empty, string.Empty);
                }
            }
        }

        public bool CanBeEnabledPolicy(Policy policy, NetworkInterface networkInterface, bool any)
        {
            // Throws before any counting if a requested interface is missing.
            CheckNetworkInterface(networkInterface);
            // a filter of both directions becomes an outgoing and an incoming filter
            int filtersCount = 0;
            foreach (UserFilter filter in policy.Filters)
            {
                // Example: filters that are Incoming, Both and Outgoing count as 1 + 2 + 1 = 4
                // against the per-interface limit.
                filtersCount += filter.Direction == FilterDirection.Both ? 2 : 1;
            }
            foreach (NetworkInterface ifc in SDConvertor.SplitNetworkInterface(networkInterface))
            {
                bool fits = filtersCount <= device.GetMaxFiltersPerPolicy(ifc);
                // With any true, the method returns true at the first interface that fits; with
                // any false, it returns false at the first interface that does not. If the loop
                // finishes, or the value has no bits at all, the result is !any.
                if (fits == any)
                {
                    return fits;
                }
            }
            return !any;
        }

        public void EnableUserPolicy(string policyName, NetworkInterface networkInterface, bool isDefault)
        {
            // The origin names the public method, so a not-found exception reports what the caller
            // actually invoked.
            uint handle = GetHandle(policyName, isDefault ? "EnableDefaultPolicy" : "EnableUserPolicy");
            foreach (NetworkInterface ifc in SDConvertor.SplitNetworkInterface(networkInterface))
            {
                // The same handle is set for each interface bit in turn, in the slot that
                // isDefault selects.
                device.SetEnabledPolicy(ifc, isDefault ? EnablingSource.Default : EnablingSource.User, handle);
            }
        }

        public void DisableUserPolicy(NetworkInterface networkInterface, bool isDefault)
        {
            foreach (NetworkInterface ifc in SDConvertor.SplitNetworkInterface(networkInterface))
            {
                // Setting null clears the selected slot on each interface bit.
                device.SetEnabledPolicy(ifc, isDefault ? EnablingSource.Default : EnablingSource.User, null);
            }
        }

        public Policy GetEnabledPolicy(NetworkInterface networkInterface, EnablingSource source)
        {
            // The combined interface value goes to the device as given, without being split.
            uint? handle = device.GetEnabledPolicy(networkInterface, source);
            return handle == null ? null : ToPolicy(handle.Value);
        }

        public Policy GetActivePolicy(NetworkInterface networkInterface, out EnablingSource source)
        {
            // A user policy takes precedence. If none is enabled, source becomes Default even when
            // no default policy is enabled either, so a null result comes back with Default.
            source = EnablingSource.User;
            Policy policy = GetEnabledPolicy(networkInterface, EnablingSource.User);
            if (policy == null)
            {
                source = EnablingSource.Default;
                policy = GetEnabledPolicy(networkInterface, EnablingSource.Default);
            }
            return policy;
        }

        public Dictionary<Filter, PolicyStatistics> GetStatistics(NetworkInterface networkInterface)
        {
            Dictionary<Filter, PolicyStatistics> statistics = new Dictionary<Filter, PolicyStatistics>();
            EnablingSource source;
            Policy policy = GetActivePolicy(networkInterface, out source);
            if (policy != null)
            {
                for (int i = 0; i < policy.Filters.Count; i++)
                {
                    // Counters are read by each filter's position in the policy. Filters that
                    // compare equal share one dictionary key, and the later filter's count
                    // overwrites the earlier one.
                    statistics[policy.Filters[i]] = new PolicyStatistics(device.GetFilterCounter(networkInterface, i));
                }
            }
            return statistics;
        }

        public void ResetStatistics(NetworkInterface networkInterface)
        {
            device.ResetCounters(networkInterface);
        }

        public bool SupportsNSFlag()
        {
            // the AMT does not implement the NS flag
            return false;
        }

        public bool SupportsCWRandECNEFlag()
        {
            // The test is strictly above 3.2: "3.2" gives false, while "3.2.1" and "4.0" give
            // true.
            return Utils.Utils.CompareVersions(Version, "3.2") > 0;
        }

        public bool SupportsAntiSpoffing4()
        {
            // 6.0 and later pass, and "6" counts as equal to "6.0" because a missing part counts
            // as 0.
            return Utils.Utils.CompareVersions(Version, "6.0") >= 0;
        }

        public void Dispose()
        {
            // Only the cache is dropped; nothing on the device changes.
            policies = null;
        }

        #region regionPrivate

        private SortedDictionary<uint, string> Policies
        {
            get
            {
                // Loaded on first use: the first read after construction, ResetPolicies or Dispose
                // fetches every policy from the device.
                if (policies == null)
                {
                    policies = new SortedDictionary<uint, string>(device.GetPolicies());
                }
                return policies;
            }
        }

        // a new object each time: what a caller does with it changes neither what is kept nor the device
        private Policy ToPolicy(uint handle)
        {
            // The ID is not in the XML, so it is set from the handle after deserializing.
            Policy policy = (Policy)policySerializer.Deserialize(new StringReader(Policies[handle]));
            policy.ID = handle;
            return policy;
        }

        private Collection<uint> FindHandles(string policyName)
        {
            Collection<uint> handles = new Collection<uint>();
            foreach (KeyValuePair<uint, string> entry in Policies)
            {
                // Each stored policy is deserialized just to read its name; string == compares by
                // value, and a null name matches only a null name.
                if (ToPolicy(entry.Key).Name == policyName)
                {
                    handles.Add(entry.Key);
                }
            }
            return handles;
        }

        private uint GetHandle(string policyName, string origin)
        {
            Collection<uint> handles = FindHandles(policyName);
            if (handles.Count == 0)
            {
                throw PolicyNotFound("Policy " + policyName + " was not found", origin, policyName);
            }
            // This is the lowest matching handle, because the cache is sorted.
            return handles[0];
        }

        private ManageabilitySystemDefenseException PolicyNotFound(string message, string origin, string policyName)
        {
            return new ManageabilitySystemDefenseException(message, origin, MachineAddress, SDFailures.PolicyNotFound, string.Empty, policyName);
        }

        // a deleted policy is no longer enabled anywhere
        private void RemovePolicy(uint handle)
        {
            foreach (NetworkInterface ifc in SDConvertor.SplitNetworkInterface(device.NetworkInterfaces))
            {
                foreach (EnablingSource source in sources)
                {
                    // Comparing a uint? with a uint gives false for an empty slot, so empty slots
                    // are left alone.
                    if (device.GetEnabledPolicy(ifc, source) == handle)
                    {
                        device.SetEnabledPolicy(ifc, source, null);
                    }
                }
            }
            // The slots are cleared before the device call. The cache entry is removed only after
            // the device call returns, so if the device throws, the cache still lists the policy.
            device.RemovePolicy(handle);
            Policies.Remove(handle);
        }

        #endregion regionPrivate
    }
}
