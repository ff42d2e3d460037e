/*
 * Lower-level System Defense operations, implemented by SystemDefenseEOI against the AMT device.
 * Unlike IPolicyStore, it writes one policy at a time and takes an isDefault flag in place of
 * separate default-policy methods. It also exposes capability, interface and version checks for
 * the layer above.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Intel.Manageability.SystemDefense
{
    /// <summary>The System Defense operations on the AMT that PolicyStoreManager hands on</summary>
    internal interface ISystemDefenseInternal
    {
        /// <summary>
        /// In SystemDefenseEOI this drops the cached policy list, so the next read goes back to the
        /// device.
        /// </summary>
        void ResetPolicies();
        Collection<Policy> GetAllPolicies();
        Policy GetPolicy(string policyName);
        void CreateOrUpdatePolicy(Policy policy);
        void DeletePolicy(string policyName, bool forceDeleteAll);
        void DeletePolicy(uint policyID);
        void DeleteAllPolicies();
        GeneralSystemDefenseCapabilities GetGeneralCapabilities();
        NetworkInterface GetEnabledNetworkInterfaces();
        void CheckNetworkInterface(NetworkInterface networkInterface);
        /// <summary>
        /// With any true, the result tells whether the policy fits on at least one of the
        /// interfaces; with any false, whether it fits on all of them.
        /// </summary>
        bool CanBeEnabledPolicy(Policy policy, NetworkInterface networkInterface, bool any);
        void EnableUserPolicy(string policyName, NetworkInterface networkInterface, bool isDefault);
        void DisableUserPolicy(NetworkInterface networkInterface, bool isDefault);
        Policy GetEnabledPolicy(NetworkInterface networkInterface, EnablingSource source);
        Policy GetActivePolicy(NetworkInterface networkInterface, out EnablingSource source);
        Dictionary<Filter, PolicyStatistics> GetStatistics(NetworkInterface networkInterface);
        void ResetStatistics(NetworkInterface networkInterface);
        /// <summary>
        /// These three report features that depend on the AMT release; SystemDefenseEOI answers
        /// from the version string.
        /// </summary>
        bool SupportsNSFlag();
        bool SupportsCWRandECNEFlag();
        bool SupportsAntiSpoffing4();
    }
}
