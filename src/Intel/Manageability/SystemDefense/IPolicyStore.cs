/*
 * The public contract for an AMT machine's System Defense policies. It creates or updates policies
 * in batches, and deletes them by name, by ID or all at once. It enables and disables user and
 * default policies for each network interface, and reads the enabled policy, the active policy and
 * the per-filter statistics.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Intel.Manageability.SystemDefense
{
    /// <summary>Creates, enables, disables, deletes and reports the System Defense policies of an AMT machine</summary>
    public interface IPolicyStore
    {
        void CreateOrUpdatePolicies(Collection<Policy> newPolicies);
        void DeletePolicy(string policyName, bool forceDeleteAll);
        void DeletePolicy(string policyName);
        void DeletePolicy(uint policyID);
        Collection<Policy> GetAllPolicies();
        void DeleteAllPolicies();
        void EnableUserPolicy(string policyName, NetworkInterface interfaceToEnable);
        void DisableUserPolicy(NetworkInterface interfaceToDisable);
        /// <summary>
        /// Default policies have their own enabling slot on each interface, separate from the user
        /// slot.
        /// </summary>
        void EnableDefaultPolicy(string policyName, NetworkInterface interfaceToEnable);
        void DisableDefaultPolicy(NetworkInterface interfaceToDisable);
        Dictionary<Filter, PolicyStatistics> GetStatistics(NetworkInterface networkInterface);
        void ResetStatistics(NetworkInterface networkInterface);
        Policy GetEnabledPolicy(NetworkInterface networkInterface, EnablingSource source);
        /// <summary>
        /// The out parameter reports which enabling source the returned policy came from.
        /// </summary>
        Policy GetActivePolicy(NetworkInterface networkInterface, out EnablingSource source);
    }
}
