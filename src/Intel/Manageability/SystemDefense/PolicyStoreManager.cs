/*
 * Exposes network-filtering policy management for one managed machine by validating input,
 * checking it against the device's reported limits and delegating the actual work to an
 * ISystemDefenseInternal implementation chosen by the caller. CreateOrUpdatePolicies is the
 * heaviest path: it rejects bad lists, expands two-way filters, builds the policy set the device
 * would end up with, checks it against the capabilities, and only then writes each policy. The
 * enable, disable, statistics and query methods all follow one shape: check the NetworkInterface
 * value, ask the implementation to check the interface, then call it. Errors of type
 * ManageabilitySystemDefenseException are rethrown with the public method's name as origin, and a
 * wired interface missing on a machine without a LAN gets its own message.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Intel.Manageability.Exceptions;
using Intel.Manageability.Utils;


namespace Intel.Manageability.SystemDefense
{
    class PolicyStoreManager : Impl.BaseImpl, IPolicyStore, IDisposable
    {
        /// <summary>
        /// Every public operation delegates here. When it is a SystemDefenseEOI, Dispose also
        /// disposes it, so this object owns that instance.
        /// </summary>
        private ISystemDefenseInternal _systemDefenseInternal;
        /// <summary>
        /// Set once Dispose has disposed the internal implementation, so later Dispose calls return
        /// at once.
        /// </summary>
        private bool _disposed;

        public PolicyStoreManager(Impl.AMTInstanceManager amtInstanceMng, ISystemDefenseInternal systemDefenseInternal)
            : base(amtInstanceMng)
        {
            // Both branches store the same implementation, so the version comparison does not
            // change what the object uses.
            if (Utils.Utils.CompareVersions(Version, "3.2") >= 0)
            {
                _systemDefenseInternal = systemDefenseInternal;
            }
            else
            {
                _systemDefenseInternal = systemDefenseInternal;
            }
        }

        public void CreateOrUpdatePolicies(Collection<Policy> newPolicies)
        {
            try
            {
                // A null or empty list is rejected before any device call, so nothing is reset or
                // written for it.
                if (newPolicies == null)
                {
                    throw new ManageabilityIllegalInputException("Policies collection cannot be null");
                }
                if (newPolicies.Count == 0)
                {
                    throw new ManageabilityIllegalInputException("Policies collection cannot be empty");
                }
                // Names must be unique within the request. For example, two policies both named
                // "web" throw PolicyAppearesMoreThanOnce at the second one, before any validation
                // or device work.
                Collection<string> nameCollection = new Collection<string>();
                foreach (Policy policy in newPolicies)
                {
                    if (nameCollection.Contains(policy.Name))
                    {
                        throw new ManageabilitySystemDefenseException("Poilcy named " + policy.Name + " appears more than once in the policies list", "CreateOrUpdatePolicies", MachineAddress, SDFailures.PolicyAppearesMoreThanOnce, string.Empty, policy.Name);
                    }
                    nameCollection.Add(policy.Name);
                }

                // Every policy is validated before any of them is changed or sent, so one
                // unsupported policy stops the whole batch.
                foreach (Policy policy in newPolicies)
                {
                    ValidatePolicy(policy);
                }

                // split filters with both directions into an outgoing and an incoming filter
                Collection<UserFilter> filtersToAdd;
                // This changes the caller's Policy objects, and the change stays even if a later
                // limit check throws.
                foreach (Policy policy in newPolicies)
                {
                    // Clones are collected here and appended after the inner loop, so the
                    // collection being enumerated is not changed while it is walked.
                    filtersToAdd = new Collection<UserFilter>();
                    UserFilter newFilter;
                    foreach (UserFilter filter in policy.Filters)
                    {
                        // For example, filters A (Both) and B (Incoming) become A (Outgoing), B
                        // (Incoming) and a clone of A (Incoming), so the policy now holds three
                        // filters.
                        if (filter.Direction == FilterDirection.Both)
                        {
                            // the original becomes outgoing, an incoming copy is added to the filters collection
                            filter.Direction = FilterDirection.Outgoing;
                            newFilter = filter.Clone();
                            newFilter.Direction = FilterDirection.Incoming;
                            filtersToAdd.Add(newFilter);
                        }
                    }
                    foreach (UserFilter filter in filtersToAdd)
                    {
                        policy.Filters.Add(filter);
                    }
                }
                // Called after all local checks pass and before the device's current policies are
                // read for the merge below.
                _systemDefenseInternal.ResetPolicies();

                // This list becomes the projected final policy set on the device: matching entries
                // are replaced and new names are appended.
                Collection<Policy> existingAMTPolicies = GetAllPolicies();

                Policy existingPolicy;
                foreach (Policy newPolicy in newPolicies)
                {
                    existingPolicy = null;
                    // Policies are matched by name. New policies appended in earlier passes are
                    // also in this list, but the uniqueness check above means their names never
                    // match here.
                    foreach (Policy existing in existingAMTPolicies)
                    {
                        if (newPolicy.Name == existing.Name)
                        {
                            // When `existing == newPolicy` holds, the request would change
                            // nothing, and the whole call fails with PolicyNotChanged.
                            if (existing == newPolicy)
                            {
                                throw new ManageabilitySystemDefenseException("policy " + existing.Name + " was not changed", "CreateOrUpdatePolicies", MachineAddress, SDFailures.PolicyNotChanged, string.Empty, existing.Name);
                            }
                            else if (existingPolicy != null)
                            {
                                throw new ManageabilitySystemDefenseException("policy " + existing.Name + " appeares more than once in the AMT", "CreateOrUpdatePolicies", MachineAddress, SDFailures.PolicyAppearesMoreThanOnce, string.Empty, existing.Name);
                            }

                            existingPolicy = existing;
                        }
                    }

                    if (existingPolicy != null)
                    {
                        existingAMTPolicies.Remove(existingPolicy);
                    }

                    // The new policy is added whether it replaces a stored one or not, so the
                    // count below covers the set as it would stand after the writes.
                    existingAMTPolicies.Add(newPolicy);
                }
                Collection<UserFilter> filters = new Collection<UserFilter>();

                // Each policy takes 2 filter slots, plus 1 when anti-spoofing is not Off. For
                // example, 3 policies with one using anti-spoofing give 3*2+1 = 7. With 5 distinct
                // filters the total 12 is compared to MaxSupportedFilters.
                int policiesStartupMemory = 0;
                foreach (Policy policy in existingAMTPolicies)
                {
                    policiesStartupMemory += 2;
                    if (policy.antiSpoofingSupport != AntiSpoofingSupport.Off)
                    {
                        policiesStartupMemory++;
                    }
                    foreach (UserFilter filter in policy.Filters)
                    {
                        // A filter shared by several policies is counted once, using the filter
                        // type's equality through Contains.
                        if (!filters.Contains(filter))
                        {
                            filters.Add(filter);
                        }
                    }
                }
                GeneralSystemDefenseCapabilities generalSDCapabilities = _systemDefenseInternal.GetGeneralCapabilities();
                // The policy limit is checked against the merged set, not only against the new
                // policies, so replacing a policy does not raise the count.
                if (existingAMTPolicies.Count > generalSDCapabilities.MaxSupportedPolicies)
                {
                    throw new ManageabilitySystemDefenseException("The number of policies is limited to " + generalSDCapabilities.MaxSupportedPolicies, "CreateOrUpdatePolicies", MachineAddress, SDFailures.AMTCapabilitiesLimitation, string.Empty, string.Empty);
                }
                if (filters.Count + policiesStartupMemory > generalSDCapabilities.MaxSupportedFilters)
                {
                    throw new ManageabilitySystemDefenseException("The number of filters is limited to " + generalSDCapabilities.MaxSupportedFilters, "CreateOrUpdatePolicies", MachineAddress, SDFailures.AMTCapabilitiesLimitation, string.Empty, string.Empty);
                }
                // Writes happen only after every check passed. Each new or changed policy is sent
                // on its own, and stored policies that were not named are left alone.
                foreach (Policy policy in newPolicies)
                {
                    _systemDefenseInternal.CreateOrUpdatePolicy(policy);
                }
            }
            catch (ManageabilitySystemDefenseException ex)
            {
                // Rewrapping keeps the message, failure code, tip, status and policy name, but
                // reports this method as the origin, even for errors raised inside ValidatePolicy.
                throw new ManageabilitySystemDefenseException(ex.Message, "CreateOrUpdatePolicies", ex.MachineOrigin, ex.Failure, ex.Tip, ex.PT_STATUS, ex.InnerException, ex.PolicyName);
            }
        }

        public void DeletePolicy(string policyName, bool forceDeleteAll)
        {
            try
            {
                // The forceDeleteAll flag is passed on unchanged; its meaning is decided by the
                // implementation.
                _systemDefenseInternal.DeletePolicy(policyName, forceDeleteAll);
            }
            catch (ManageabilitySystemDefenseException ex)
            {
                throw new ManageabilitySystemDefenseException(ex.Message, "DeletePolicy", ex.MachineOrigin, ex.Failure, ex.Tip, ex.PT_STATUS, ex.InnerException, ex.PolicyName);
            }
        }

        public void DeletePolicy(string policyName)
        {
            // This overload passes false for forceDeleteAll.
            DeletePolicy(policyName, false);
        }

        public void DeletePolicy(uint policyID)
        {
            try
            {
                _systemDefenseInternal.DeletePolicy(policyID);
            }
            catch (ManageabilitySystemDefenseException ex)
            {
                throw new ManageabilitySystemDefenseException(ex.Message, "DeletePolicy", ex.MachineOrigin, ex.Failure, ex.Tip, ex.PT_STATUS, ex.InnerException, ex.PolicyName);
            }
        }

        public Collection<Policy> GetAllPolicies()
        {
            try
            {
                // Also used inside CreateOrUpdatePolicies to read the stored set before the merge.
                return _systemDefenseInternal.GetAllPolicies();
            }
            catch (ManageabilitySystemDefenseException ex)
            {
                throw new ManageabilitySystemDefenseException(ex.Message, "GetAllPolicies", ex.MachineOrigin, ex.Failure, ex.Tip, ex.PT_STATUS, ex.InnerException, ex.PolicyName);
            }
        }

        public void DeleteAllPolicies()
        {
            try
            {
                _systemDefenseInternal.DeleteAllPolicies();
            }
            catch (ManageabilitySystemDefenseException ex)
            {
                throw new ManageabilitySystemDefenseException(ex.Message, "DeleteAllPolicies", ex.MachineOrigin, ex.Failure, ex.Tip, ex.PT_STATUS, ex.InnerException, ex.PolicyName);
            }
        }

        public void EnableUserPolicy(string policyName, NetworkInterface interfaceToEnable)
        {
            // SplitNetworkInterface breaks a combined value into its parts, and each part must be
            // a defined member. These checks run outside the try, so an invalid value is thrown
            // directly and never rewrapped.
            foreach (NetworkInterface ifc in SDConvertor.SplitNetworkInterface(interfaceToEnable))
            {
                if (Enum.IsDefined(typeof(NetworkInterface), ifc) == false)
                {
                    throw new ManageabilityIllegalInputException("interfaceToEnable must be one of the NetworkInterface enum");
                }
            }
            try
            {
                // The policy is read by name and checked against the requested interfaces before
                // anything is enabled. The false argument matches the one passed to
                // EnableUserPolicy below.
                if (_systemDefenseInternal.CanBeEnabledPolicy(_systemDefenseInternal.GetPolicy(policyName), interfaceToEnable, false) == false)
                {
                    throw new ManageabilitySystemDefenseException("policy " + policyName + " cannot be enabled to " + interfaceToEnable + " due to the AMT capabilities", "EnableUserPolicy", MachineAddress, SDFailures.AMTCapabilitiesLimitation, string.Empty, policyName);
                }
            }
            catch (ManageabilitySystemDefenseException ex)
            {
                // Only the lan-less wired-interface error is rewrapped, with a message naming the
                // interface and the original kept as inner exception. Other errors are rethrown
                // with `throw;`, which keeps their origin and stack trace.
                if (ex.Message.Contains("The wired interface doesn't exist in a lan-less machine."))
                {
                    throw new ManageabilitySystemDefenseException("Cannot enable the " + interfaceToEnable.ToString().ToLower() + " user policy.", "EnableUserPolicy", MachineAddress, ex.Failure, ex.Tip, ex, ex.PolicyName);
                }
                else
                {
                    throw;
                }

            }
            try
            {
                // The interface is checked only after the capability check passed.
                _systemDefenseInternal.CheckNetworkInterface(interfaceToEnable);
            }
            catch (ManageabilitySystemDefenseException ex)
            {
                throw new ManageabilitySystemDefenseException(ex.Message, "EnableUserPolicy", MachineAddress, ex.Failure, ex.Tip, ex.PT_STATUS, ex.InnerException, ex.PolicyName);
            }
            try
            {
                _systemDefenseInternal.EnableUserPolicy(policyName, interfaceToEnable, false);
            }
            catch (ManageabilitySystemDefenseException ex)
            {
                string Tip;
                // With a SystemDefenseEOI implementation, any enable failure is reported as a
                // missing interface on this machine. The original message still travels in the
                // tip.
                if (_systemDefenseInternal is SystemDefenseEOI)
                {
                    Tip = "Network interface: " + interfaceToEnable + " does not exist in " + MachineAddress;
                }
                else
                {
                    Tip = ex.Message;
                }
                throw new ManageabilitySystemDefenseException(Tip, "EnableUserPolicy", ex.MachineOrigin, ex.Failure, ex.Tip, ex.PT_STATUS, ex.InnerException, ex.PolicyName);
            }
        }

        public void DisableUserPolicy(NetworkInterface interfaceToDisable)
        {
            try
            {
                // Unlike EnableUserPolicy, the enum check sits inside the try. Both calls below
                // use false to act on the user policy rather than the default one.
                foreach (NetworkInterface ifc in SDConvertor.SplitNetworkInterface(interfaceToDisable))
                {
                    if (Enum.IsDefined(typeof(NetworkInterface), ifc) == false)
                    {
                        throw new ManageabilityIllegalInputException("interfaceToDisable must be one of the NetworkInterface enum");
                    }
                }
                _systemDefenseInternal.CheckNetworkInterface(interfaceToDisable);
                _systemDefenseInternal.DisableUserPolicy(interfaceToDisable, false);
            }
            catch (ManageabilitySystemDefenseException ex)
            {
                if (ex.Message.Contains("The wired interface doesn't exist in a lan-less machine."))
                {
                    throw new ManageabilitySystemDefenseException("Failed to disable the user policy of the " + interfaceToDisable.ToString().ToLower() + " interface.", "DisableUserPolicy", ex.MachineOrigin, ex.Failure, ex.Tip, ex.PT_STATUS, ex, ex.PolicyName);
                }
                else
                {
                    throw new ManageabilitySystemDefenseException(ex.Message, "DisableUserPolicy", ex.MachineOrigin, ex.Failure, ex.Tip, ex.PT_STATUS, ex.InnerException, ex.PolicyName);
                }
            }
        }

        public void EnableDefaultPolicy(string policyName, NetworkInterface interfaceToEnable)
        {
            try
            {
                foreach (NetworkInterface ifc in SDConvertor.SplitNetworkInterface(interfaceToEnable))
                {
                    if (Enum.IsDefined(typeof(NetworkInterface), ifc) == false)
                    {
                        throw new ManageabilityIllegalInputException("interfaceToEnable must be one of the NetworkInterface enum");
                    }
                }
                _systemDefenseInternal.CheckNetworkInterface(interfaceToEnable);
                // Uses the same internal EnableUserPolicy call as the user-policy path, with the
                // flag set to true. No capability check precedes it here.
                _systemDefenseInternal.EnableUserPolicy(policyName, interfaceToEnable, true);
            }
            catch (ManageabilitySystemDefenseException ex)
            {
                Exception innerEx = ex.InnerException;
                string Tip; 
                // The lan-less message takes priority over the EOI message. Only in that case does
                // the original exception become the inner exception; otherwise the original inner
                // exception is kept.
                if (ex.Message.Contains("The wired interface doesn't exist in a lan-less machine."))
                {
                    Tip = "Failed to enable the default policy on the wired interface.";
                    innerEx = ex;
                }
                else if (_systemDefenseInternal is SystemDefenseEOI)
                {
                    Tip = "Network interface: " + interfaceToEnable + " does not exist in " + MachineAddress;
                }
                else
                {
                    Tip = ex.Message;
                }
                throw new ManageabilitySystemDefenseException(Tip, "EnableDefaultPolicy", ex.MachineOrigin, ex.Failure, ex.Tip, ex.PT_STATUS, innerEx, ex.PolicyName);
            }
        }

        public void DisableDefaultPolicy(NetworkInterface interfaceToDisable)
        {
            try
            {
                foreach (NetworkInterface ifc in SDConvertor.SplitNetworkInterface(interfaceToDisable))
                {
                    if (Enum.IsDefined(typeof(NetworkInterface), ifc) == false)
                    {
                        throw new ManageabilityIllegalInputException("interfaceToDisable must be one of the NetworkInterface enum");
                    }
                }
                _systemDefenseInternal.CheckNetworkInterface(interfaceToDisable);
                // Passing true targets the default policy, matching EnableDefaultPolicy.
                _systemDefenseInternal.DisableUserPolicy(interfaceToDisable, true);
            }
            catch (ManageabilitySystemDefenseException ex)
            {
                if (ex.Message.Contains("The wired interface doesn't exist in a lan-less machine."))
                {
                    throw new ManageabilitySystemDefenseException("Failed to disable the default policy on the wired interface.", "DisableDefaultPolicy", ex.MachineOrigin, ex.Failure, ex.Tip, ex.PT_STATUS, ex, ex.PolicyName);
                }
                else
                {
                    throw new ManageabilitySystemDefenseException(ex.Message, "DisableDefaultPolicy", ex.MachineOrigin, ex.Failure, ex.Tip, ex.PT_STATUS, ex.InnerException, ex.PolicyName);
                }
            }
        }

        public Dictionary<Filter, PolicyStatistics> GetStatistics(NetworkInterface networkInterface)
        {
            try
            {
                // Here the whole value is checked with Enum.IsDefined without splitting it, so a
                // combination of interfaces that is not itself a defined member is rejected.
                if (Enum.IsDefined(typeof(NetworkInterface), networkInterface) == false)
                {
                    throw new ManageabilityIllegalInputException("networkInterface must be one of the NetworkInterface enum");
                }
                _systemDefenseInternal.CheckNetworkInterface(networkInterface);
                // The result maps each filter to its statistics on the one interface that was
                // asked for.
                return _systemDefenseInternal.GetStatistics(networkInterface);
            }
            catch (ManageabilitySystemDefenseException ex)
            {
                if (ex.Message.Contains("The wired interface doesn't exist in a lan-less machine."))
                {
                    throw new ManageabilitySystemDefenseException("Failed to get the statistics of the wired interface.", "GetStatistics", ex.MachineOrigin, ex.Failure, ex.Tip, ex.PT_STATUS, ex, ex.PolicyName);
                }
                else
                {
                    throw new ManageabilitySystemDefenseException(ex.Message, "GetStatistics", ex.MachineOrigin, ex.Failure, ex.Tip, ex.PT_STATUS, ex.InnerException, ex.PolicyName);
                }
            }
        }

        public void ResetStatistics(NetworkInterface networkInterface)
        {
            try
            {
                // Same checks as GetStatistics: whole-value enum check, then interface check, then
                // the reset.
                if (Enum.IsDefined(typeof(NetworkInterface), networkInterface) == false)
                {
                    throw new ManageabilityIllegalInputException("networkInterface must be one of the NetworkInterface enum");
                }
                _systemDefenseInternal.CheckNetworkInterface(networkInterface);
                _systemDefenseInternal.ResetStatistics(networkInterface);
            }
            catch (ManageabilitySystemDefenseException ex)
            {
                throw new ManageabilitySystemDefenseException(ex.Message, "ResetStatistics", ex.MachineOrigin, ex.Failure, ex.Tip, ex.PT_STATUS, ex.InnerException, ex.PolicyName);
            }
        }

        public Policy GetEnabledPolicy(NetworkInterface networkInterface, EnablingSource source)
        {
            try
            {
                if (Enum.IsDefined(typeof(NetworkInterface), networkInterface) == false)
                {
                    throw new ManageabilityIllegalInputException("networkInterface must be one of the NetworkInterface enum");
                }
                // Both arguments are checked. Unlike the other per-interface reads, no
                // CheckNetworkInterface call comes before the query.
                if (Enum.IsDefined(typeof(EnablingSource), source) == false)
                {
                    throw new ManageabilityIllegalInputException("source must be one of the EnablingSource enum");
                }
                return _systemDefenseInternal.GetEnabledPolicy(networkInterface, source);
            }
            catch (ManageabilitySystemDefenseException ex)
            {
                throw new ManageabilitySystemDefenseException(ex.Message, "GetEnabledPolicy", ex.MachineOrigin, ex.Failure, ex.Tip, ex.PT_STATUS, ex.InnerException, ex.PolicyName);
            }
        }

        public Policy GetActivePolicy(NetworkInterface networkInterface, out EnablingSource source)
        {
            try
            {
                if (Enum.IsDefined(typeof(NetworkInterface), networkInterface) == false)
                {
                    throw new ManageabilityIllegalInputException("networkInterface must be one of the NetworkInterface enum");
                }
                _systemDefenseInternal.CheckNetworkInterface(networkInterface);
                // The out parameter source is set by the implementation and tells which enabling
                // source made the returned policy active.
                return _systemDefenseInternal.GetActivePolicy(networkInterface, out source);
            }
            catch (ManageabilitySystemDefenseException ex)
            {
                if (ex.Message.Contains("The wired interface doesn't exist in a lan-less machine."))
                {
                    // This constructor form has no PT_STATUS argument; the original exception is
                    // kept as inner exception.
                    throw new ManageabilitySystemDefenseException("Failed to get the active policy", "GetActivePolicy", ex.MachineOrigin, ex.Failure, ex.Tip, ex, ex.PolicyName);
                }
                else
                {
                    throw new ManageabilitySystemDefenseException(ex.Message, "GetActivePolicy", ex.MachineOrigin, ex.Failure, ex.Tip, ex.PT_STATUS, ex.InnerException, ex.PolicyName);
                }
            }
        }


        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls after a successful disposal do nothing.
            if (_disposed)
            { 
                return;
            }
            if (disposing)
            {
                // Only a SystemDefenseEOI implementation is disposed here. With any other
                // implementation nothing is released and _disposed stays false.
                if (_systemDefenseInternal is SystemDefenseEOI)
                {
                    ((SystemDefenseEOI)_systemDefenseInternal).Dispose();
                    _disposed = true;
                }
            }
        }

        public void Dispose()
        {
            // Disposes managed state, then tells the runtime the finalizer need not run for this
            // object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region regionPrivate

        /// <summary>
        /// Checks one policy against what the implementation supports, throwing NotSupported or
        /// AMTCapabilitiesLimitation with the policy's name. Filters that are not TCPFilter skip
        /// the flag checks.
        /// </summary>
        private void ValidatePolicy(Policy policy)
        {
            TCPFilter tcpFilter;
            foreach (UserFilter filter in policy.Filters)
            {
                tcpFilter = filter as TCPFilter;
                if (tcpFilter != null)
                {
                    // A flag counts whether it is required set (FlagsOn) or required clear
                    // (FlagsOff). For example, NS only in FlagsOff still needs SupportsNSFlag to
                    // return true.
                    if ((tcpFilter.FlagsOn & TCPFlag.NS) != 0 || (tcpFilter.FlagsOff & TCPFlag.NS) != 0)
                    {
                        if (_systemDefenseInternal.SupportsNSFlag() == false)
                        {
                            throw new ManageabilitySystemDefenseException("Policy " + policy.Name + " has a filter with NS flag, that is not implemented in the AMT", "ValidatePolicy", MachineAddress, SDFailures.NotSupported, string.Empty, policy.Name);
                        }
                    }
                    // CWR and ECNE share one support query, so both pass or both fail on a given
                    // implementation.
                    if ((tcpFilter.FlagsOn & TCPFlag.CWR) != 0 || (tcpFilter.FlagsOff & TCPFlag.CWR) != 0)
                    {
                        if (_systemDefenseInternal.SupportsCWRandECNEFlag() == false)
                        {
                            throw new ManageabilitySystemDefenseException("Policy " + policy.Name + " has a filter with CWR flag, that not supported in AMT release 3.2", "ValidatePolicy", MachineAddress, SDFailures.NotSupported, string.Empty, policy.Name);
                        }
                    }
                    if ((tcpFilter.FlagsOn & TCPFlag.ECNE) != 0 || (tcpFilter.FlagsOff & TCPFlag.ECNE) != 0)
                    {
                        if (_systemDefenseInternal.SupportsCWRandECNEFlag() == false)
                        {
                            throw new ManageabilitySystemDefenseException("Policy " + policy.Name + " has a filter with ENCE flag, that not supported in AMT release 3.2", "ValidatePolicy", MachineAddress, SDFailures.NotSupported, string.Empty, policy.Name);
                        }
                    }
                }
            }
            // Only the OnWithoutCountingOrEventOnMatch anti-spoofing option needs this extra
            // support query. Other non-Off options pass this check.
            if ((policy.antiSpoofingSupport == AntiSpoofingSupport.OnWithoutCountingOrEventOnMatch) && (_systemDefenseInternal.SupportsAntiSpoffing4() == false))
            {
                throw new ManageabilitySystemDefenseException("Policy " + policy.Name + " has AntiSpoofingSupport.OnWithoutCountingOrEventOnMatch that supported in Intel AMT Release 6.0 and later releases", "ValidatePolicy", MachineAddress, SDFailures.NotSupported, string.Empty, policy.Name);
            }
            // The policy must fit on the interfaces that are enabled right now; true is passed
            // where EnableUserPolicy passes false. This runs during validation in
            // CreateOrUpdatePolicies, before any two-way filters are split.
            if (_systemDefenseInternal.CanBeEnabledPolicy(policy, _systemDefenseInternal.GetEnabledNetworkInterfaces(), true) == false)
            {
                throw new ManageabilitySystemDefenseException("Policy " + policy.Name + " cannot be enabled due to the AMT capabilities", "ValidatePolicy", MachineAddress, SDFailures.AMTCapabilitiesLimitation, string.Empty, policy.Name);
            }
        }

        #endregion regionPrivate
    }
}
