/*
 * Exercises the System Defense policy store against an in-memory device, checking how policies are
 * written, split, read back, replaced, enabled, deleted and counted, and which calls fail. Each
 * test builds a fresh device through Device and reaches the store through an AMTInstanceManager
 * wrapped around it. Some tests also write to the device directly, with AddPolicy or CountPackets,
 * to see how the store reacts to contents it did not write. Failures are checked either by the
 * SDFailures code carried by ManageabilitySystemDefenseException or, for bad arguments, by the
 * ManageabilityIllegalInputException type.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;
using Intel.Manageability.Exceptions;
using Intel.Manageability.Impl;
using Intel.Manageability.Stubs;
using Intel.Manageability.SystemDefense;
using Xunit;

namespace HLAPI.Tests
{
    public class SystemDefenseTests
    {
        /// <summary>
        /// Both interfaces as one flags value; the enable and disable calls accept it, while
        /// GetStatistics refuses it as illegal input.
        /// </summary>
        private const NetworkInterface Both = NetworkInterface.Wired | NetworkInterface.Wireless;

        // 8 policies, 32 filters in all; 8 filters a policy on the wired interface, 4 on the wireless one
        private static StandInAMTDevice Device(string version = "6.0", NetworkInterface interfaces = Both, uint maxPolicies = 8, uint maxFilters = 32)
        {
            return new StandInAMTDevice(version, interfaces, maxPolicies, maxFilters, 8, 4);
        }

        private static Policy Web()
        {
            // One filter in both directions, which the store keeps as an outgoing and an incoming
            // copy, so this policy holds two filters once stored.
            return new Policy { Name = "web", Filters = { new TCPFilter { Direction = FilterDirection.Both, FlagsOn = TCPFlag.SYN } } };
        }

        private static Policy Block()
        {
            // The only helper policy with anti-spoofing on, so tests use it to see that this
            // setting comes back from the device unchanged.
            return new Policy { Name = "block", antiSpoofingSupport = AntiSpoofingSupport.On, Filters = { new UserFilter { Direction = FilterDirection.Incoming } } };
        }

        private static Policy WithFilters(string name, int count, TCPFlag flags = TCPFlag.ACK)
        {
            Policy policy = new Policy { Name = name };
            for (int i = 0; i < count; i++)
            {
                // FlagsOff takes the loop index cast to a flag value, so the filters within one
                // policy differ from one another, while two calls with the same count and flags
                // build matching filters.
                policy.Filters.Add(new TCPFilter { Direction = FilterDirection.Incoming, FlagsOn = flags, FlagsOff = (TCPFlag)i });
            }
            return policy;
        }

        private static IPolicyStore StoreWith(IAMTDevice device, params Policy[] policies)
        {
            // The policies are written in a single CreateOrUpdatePolicies call, so a failure
            // surfaces from StoreWith itself; PolicyTooLargeForAnInterface relies on this for
            // "nine".
            IPolicyStore store = new AMTInstanceManager("localhost", device).PolicyStore;
            store.CreateOrUpdatePolicies(new Collection<Policy>(policies));
            return store;
        }

        private static SDFailures Failure(System.Action action)
        {
            // Assert.Throws needs exactly this exception type, not a subclass; the test fails if
            // nothing is thrown, and otherwise the failure code is returned for comparison.
            return Assert.Throws<ManageabilitySystemDefenseException>(action).Failure;
        }

        private static Policy Named(IPolicyStore store, string name)
        {
            // Returns the first policy of that name in GetAllPolicies order, or null when none
            // matches.
            foreach (Policy policy in store.GetAllPolicies())
            {
                if (policy.Name == name)
                {
                    return policy;
                }
            }
            return null;
        }

        [Fact]
        public void CreateOrUpdatePoliciesSplitsTwoWayFilters()
        {
            IPolicyStore store = StoreWith(Device(), Web(), Block());

            Collection<Policy> policies = store.GetAllPolicies();
            Assert.Equal(2, policies.Count);
            Policy web = Named(store, "web");
            // Web's single two-way SYN filter comes back as two filters, one Outgoing and one
            // Incoming, each keeping FlagsOn; Contains finds them only because TCPFilter compares
            // by value.
            Assert.Equal(2, web.Filters.Count);
            Assert.Contains(new TCPFilter { Direction = FilterDirection.Outgoing, FlagsOn = TCPFlag.SYN }, web.Filters);
            Assert.Contains(new TCPFilter { Direction = FilterDirection.Incoming, FlagsOn = TCPFlag.SYN }, web.Filters);
            Assert.Equal(AntiSpoofingSupport.On, Named(store, "block").antiSpoofingSupport);
        }

        [Fact]
        public void GetAllPoliciesGivesIdsAndTheCallersOwnObjects()
        {
            IPolicyStore store = StoreWith(Device(), Web(), Block());

            Collection<Policy> policies = store.GetAllPolicies();
            Assert.NotEqual(0u, policies[0].ID);
            Assert.NotEqual(policies[0].ID, policies[1].ID);
            // Changes to a returned policy must not reach the store: the next read still shows two
            // filters and no policy named "changed". Index 0 is assumed to be the same policy on
            // both reads.
            policies[0].Filters.Clear();
            policies[0].Name = "changed";
            Assert.Equal(2, store.GetAllPolicies()[0].Filters.Count);
            Assert.Null(Named(store, "changed"));
        }

        [Fact]
        public void DeletePoliciesByNameIdAndAll()
        {
            IPolicyStore store = StoreWith(Device(), Web(), Block(), WithFilters("three", 1));
            store.EnableUserPolicy("web", NetworkInterface.Wired);

            // Deleting the enabled user policy leaves no active policy on Wired, because no
            // default policy was enabled there either.
            store.DeletePolicy("web");
            EnablingSource source;
            Assert.Null(store.GetActivePolicy(NetworkInterface.Wired, out source));
            // Deletion by ID uses the ID read back through Named.
            store.DeletePolicy(Named(store, "block").ID);
            Assert.Equal("three", Assert.Single(store.GetAllPolicies()).Name);
            store.DeleteAllPolicies();
            Assert.Empty(store.GetAllPolicies());
        }

        [Fact]
        public void EnableAndDisableUserPolicy()
        {
            IPolicyStore store = StoreWith(Device(), Web(), Block());

            store.EnableUserPolicy("web", Both);
            Assert.Equal("web", store.GetEnabledPolicy(NetworkInterface.Wireless, EnablingSource.User).Name);
            // Enabling on Both set the user policy on each interface; disabling on Wired clears
            // only that one, and the Default slot stays empty throughout.
            store.DisableUserPolicy(NetworkInterface.Wired);
            Assert.Null(store.GetEnabledPolicy(NetworkInterface.Wired, EnablingSource.User));
            Assert.NotNull(store.GetEnabledPolicy(NetworkInterface.Wireless, EnablingSource.User));
            Assert.Null(store.GetEnabledPolicy(NetworkInterface.Wireless, EnablingSource.Default));
        }

        [Fact]
        public void EnableAndDisableDefaultPolicy()
        {
            IPolicyStore store = StoreWith(Device(), Web(), Block());

            store.EnableDefaultPolicy("block", Both);
            // Compares the policy from GetEnabledPolicy with the one found by name through
            // Policy's own equality.
            Assert.Equal(Named(store, "block"), store.GetEnabledPolicy(NetworkInterface.Wired, EnablingSource.Default));
            store.DisableDefaultPolicy(NetworkInterface.Wireless);
            Assert.Null(store.GetEnabledPolicy(NetworkInterface.Wireless, EnablingSource.Default));
            // Enabling a default policy sets no user policy.
            Assert.Null(store.GetEnabledPolicy(NetworkInterface.Wired, EnablingSource.User));
        }

        [Fact]
        public void ActivePolicyIsTheUserOneElseTheDefaultOne()
        {
            IPolicyStore store = StoreWith(Device(), Web(), Block());
            store.EnableDefaultPolicy("block", Both);
            store.EnableUserPolicy("web", NetworkInterface.Wired);

            // Wired holds both a user and a default policy and reports the user one, while
            // Wireless has only the default and reports that; source tells which slot was used.
            EnablingSource source;
            Assert.Equal("web", store.GetActivePolicy(NetworkInterface.Wired, out source).Name);
            Assert.Equal(EnablingSource.User, source);
            Assert.Equal("block", store.GetActivePolicy(NetworkInterface.Wireless, out source).Name);
            Assert.Equal(EnablingSource.Default, source);
            // The default stays enabled on Wired beneath the user policy that overrides it.
            Assert.Equal("block", store.GetEnabledPolicy(NetworkInterface.Wired, EnablingSource.Default).Name);
        }

        [Fact]
        public void StatisticsOfTheActivePolicy()
        {
            StandInAMTDevice device = Device();
            IPolicyStore store = StoreWith(device, Web(), Block());
            // With nothing enabled on Wired, statistics are an empty dictionary rather than an
            // error.
            Assert.Empty(store.GetStatistics(NetworkInterface.Wired));
            store.EnableUserPolicy("web", NetworkInterface.Wired);
            Policy web = store.GetEnabledPolicy(NetworkInterface.Wired, EnablingSource.User);
            // Adds 5 packets to wired filter index 1, which the store reports against
            // web.Filters[1]; statistics keys follow the order of the enabled policy's filters,
            // and a filter without counts reads 0.
            device.CountPackets(NetworkInterface.Wired, 1, 5);

            Dictionary<Filter, PolicyStatistics> statistics = store.GetStatistics(NetworkInterface.Wired);
            Assert.Equal(2, statistics.Count);
            Assert.Equal(0u, statistics[web.Filters[0]].MatchedPackets);
            Assert.Equal(5u, statistics[web.Filters[1]].MatchedPackets);
            // Resetting brings counts back to 0 but keeps an entry for each filter.
            store.ResetStatistics(NetworkInterface.Wired);
            Assert.Equal(0u, store.GetStatistics(NetworkInterface.Wired)[web.Filters[1]].MatchedPackets);
        }

        [Fact]
        public void PoliciesAreReadOnceAndDroppedOnDispose()
        {
            StandInAMTDevice device = Device();
            AMTInstanceManager instance = new AMTInstanceManager("localhost", device);
            instance.PolicyStore.CreateOrUpdatePolicies(new Collection<Policy> { Web() });
            // Block is written to the device directly after the store's first read, yet the store
            // still reports one policy; only after Dispose does it read the device again and see
            // both.
            device.AddPolicy(Xml(Block()));
            Assert.Single(instance.PolicyStore.GetAllPolicies());

            instance.Dispose();
            Assert.Equal(2, instance.PolicyStore.GetAllPolicies().Count);
        }

        private static string Xml(Policy policy)
        {
            // Serializes a policy with XmlSerializer into the form the tests write straight to the
            // device with AddPolicy, so that policies exist there without passing through the
            // store.
            StringWriter writer = new StringWriter();
            new XmlSerializer(typeof(Policy)).Serialize(writer, policy);
            return writer.ToString();
        }

        [Fact]
        public void DuplicateNamesInOneCallAreRefused()
        {
            IPolicyStore store = new AMTInstanceManager("localhost", Device()).PolicyStore;
            // Two policies of one name in a single call fail with PolicyAppearesMoreThanOnce, and
            // an empty collection is illegal input rather than a call that does nothing.
            Assert.Equal(SDFailures.PolicyAppearesMoreThanOnce, Failure(() => store.CreateOrUpdatePolicies(new Collection<Policy> { Web(), Web() })));
            Assert.Throws<ManageabilityIllegalInputException>(() => store.CreateOrUpdatePolicies(new Collection<Policy>()));
        }

        [Fact]
        public void UnchangedPolicyIsRefusedAndAChangedOneReplaced()
        {
            IPolicyStore store = StoreWith(Device(), Web(), Block());
            store.EnableUserPolicy("web", NetworkInterface.Wired);
            // A policy equal to the stored one fails with PolicyNotChanged, even though Web()
            // builds a new object.
            Assert.Equal(SDFailures.PolicyNotChanged, Failure(() => store.CreateOrUpdatePolicies(new Collection<Policy> { Web() })));

            Policy web = Named(store, "web");
            // Adding a one-way RST filter to the read-back policy and sending it again replaces it
            // in place: the enabled policy keeps its ID and now has 3 filters (the split pair plus
            // RST), and no third policy appears.
            web.Filters.Add(new TCPFilter { Direction = FilterDirection.Incoming, FlagsOn = TCPFlag.RST });
            store.CreateOrUpdatePolicies(new Collection<Policy> { web });
            Policy enabled = store.GetEnabledPolicy(NetworkInterface.Wired, EnablingSource.User);
            Assert.Equal(web.ID, enabled.ID);
            Assert.Equal(3, enabled.Filters.Count);
            Assert.Equal(2, store.GetAllPolicies().Count);
        }

        [Fact]
        public void DeviceLimitsOnPoliciesAndFilters()
        {
            IPolicyStore store = StoreWith(Device(maxPolicies: 2), Web(), Block());
            // With room for only 2 policies, a third fails with AMTCapabilitiesLimitation.
            Assert.Equal(SDFailures.AMTCapabilitiesLimitation, Failure(() => store.CreateOrUpdatePolicies(new Collection<Policy> { WithFilters("third", 1) })));

            // a policy takes 2 more, 3 with anti-spoofing, and a filter that policies share counts once: 3 + 2 * 2 = 7 of 9
            store = StoreWith(Device(maxFilters: 9), Web(), WithFilters("one", 1));
            // The FIN filter of "two" matches nothing already stored, so it needs new room and
            // goes over 9; "same-filter" builds the same ACK filter as "one" and fits.
            Assert.Equal(SDFailures.AMTCapabilitiesLimitation, Failure(() => store.CreateOrUpdatePolicies(new Collection<Policy> { WithFilters("two", 1, TCPFlag.FIN) })));
            store.CreateOrUpdatePolicies(new Collection<Policy> { WithFilters("same-filter", 1) });
        }

        /// <summary>
        /// Each row pairs a release with a flag or anti-spoofing mode it refuses: NS on 6.0, CWR
        /// and ECNE on 3.2, and OnWithoutCountingOrEventOnMatch on 5.1, each failing with
        /// NotSupported.
        /// </summary>
        [Theory]
        [InlineData("6.0", TCPFlag.NS, AntiSpoofingSupport.Off)]
        [InlineData("3.2", TCPFlag.CWR, AntiSpoofingSupport.Off)]
        [InlineData("3.2", TCPFlag.ECNE, AntiSpoofingSupport.Off)]
        [InlineData("5.1", TCPFlag.ACK, AntiSpoofingSupport.OnWithoutCountingOrEventOnMatch)]
        public void FeaturesTheReleaseLacksAreRefused(string version, TCPFlag flag, AntiSpoofingSupport antiSpoofing)
        {
            IPolicyStore store = new AMTInstanceManager("localhost", Device(version)).PolicyStore;
            Policy policy = WithFilters("p", 1, flag);
            policy.antiSpoofingSupport = antiSpoofing;
            Assert.Equal(SDFailures.NotSupported, Failure(() => store.CreateOrUpdatePolicies(new Collection<Policy> { policy })));
        }

        [Fact]
        public void FeaturesOfNewerReleasesAreAccepted()
        {
            // Release 6.0 takes CWR and ECNE together with the anti-spoofing mode that 5.1
            // refuses.
            Policy policy = WithFilters("p", 1, TCPFlag.CWR | TCPFlag.ECNE);
            policy.antiSpoofingSupport = AntiSpoofingSupport.OnWithoutCountingOrEventOnMatch;
            Assert.Single(StoreWith(Device("6.0"), policy).GetAllPolicies());
            // Release 3.2.1 takes CWR although 3.2 refuses it, so the version check tells the two
            // apart.
            Assert.Single(StoreWith(Device("3.2.1"), WithFilters("p", 1, TCPFlag.CWR)).GetAllPolicies());
        }

        [Fact]
        public void PolicyTooLargeForAnInterface()
        {
            // 3 two-way filters are 6: room on the wired interface (8), not on the wireless one (4)
            Policy six = new Policy { Name = "six" };
            foreach (TCPFlag flag in new[] { TCPFlag.SYN, TCPFlag.ACK, TCPFlag.FIN })
            {
                six.Filters.Add(new TCPFilter { Direction = FilterDirection.Both, FlagsOn = flag });
            }
            // On a wireless-only device "six" is refused when written; on a device with both
            // interfaces, nine one-way filters are refused too, as they pass even the wired limit
            // of 8.
            IPolicyStore store = new AMTInstanceManager("localhost", Device(interfaces: NetworkInterface.Wireless)).PolicyStore;
            Assert.Equal(SDFailures.AMTCapabilitiesLimitation, Failure(() => store.CreateOrUpdatePolicies(new Collection<Policy> { six })));
            Assert.Equal(SDFailures.AMTCapabilitiesLimitation, Failure(() => StoreWith(Device(), WithFilters("nine", 9))));

            store = StoreWith(Device(), six);
            // On a device with both interfaces "six" is stored and fits on Wired, but enabling it
            // on Both fails as a whole and leaves Wireless with no user policy.
            store.EnableUserPolicy("six", NetworkInterface.Wired);
            Assert.Equal(SDFailures.AMTCapabilitiesLimitation, Failure(() => store.EnableUserPolicy("six", Both)));
            Assert.Null(store.GetEnabledPolicy(NetworkInterface.Wireless, EnablingSource.User));
        }

        [Fact]
        public void MissingWiredInterface()
        {
            // On a device with no wired interface, each wired call fails with a message naming the
            // operation. For EnableUserPolicy the inner exception gives the cause, and
            // GetStatistics fails with NetworkInterfaceNotFound.
            IPolicyStore store = StoreWith(Device(interfaces: NetworkInterface.Wireless), Block());
            ManageabilitySystemDefenseException ex = Assert.Throws<ManageabilitySystemDefenseException>(() => store.EnableUserPolicy("block", NetworkInterface.Wired));
            Assert.Equal("Cannot enable the wired user policy.", ex.Message);
            Assert.Equal("The wired interface doesn't exist in a lan-less machine.", ex.InnerException.Message);
            Assert.Equal("Failed to disable the default policy on the wired interface.",
                Assert.Throws<ManageabilitySystemDefenseException>(() => store.DisableDefaultPolicy(NetworkInterface.Wired)).Message);
            EnablingSource source;
            Assert.Equal("Failed to get the active policy",
                Assert.Throws<ManageabilitySystemDefenseException>(() => store.GetActivePolicy(NetworkInterface.Wired, out source)).Message);
            Assert.Equal(SDFailures.NetworkInterfaceNotFound, Failure(() => store.GetStatistics(NetworkInterface.Wired)));

            // A wired-only device fails the same way when asked for the wireless interface.
            store = StoreWith(Device(interfaces: NetworkInterface.Wired), Block());
            Assert.Equal(SDFailures.NetworkInterfaceNotFound, Failure(() => store.EnableDefaultPolicy("block", NetworkInterface.Wireless)));
        }

        [Fact]
        public void UndefinedInterfaceValueIsRefused()
        {
            IPolicyStore store = StoreWith(Device(), Block());
            // Interface values outside the declared flags, alone or combined with a known one, are
            // illegal input rather than a System Defense failure, as is asking for statistics of
            // two interfaces at once.
            Assert.Throws<ManageabilityIllegalInputException>(() => store.EnableUserPolicy("block", (NetworkInterface)4));
            Assert.Throws<ManageabilityIllegalInputException>(() => store.DisableDefaultPolicy(NetworkInterface.Wired | (NetworkInterface)8));
            Assert.Throws<ManageabilityIllegalInputException>(() => store.GetStatistics(Both));
        }

        [Fact]
        public void PolicyNotFound()
        {
            IPolicyStore store = StoreWith(Device(), Block());
            // An unknown name, the unknown ID 99, and enabling an unknown name all fail with
            // PolicyNotFound.
            Assert.Equal(SDFailures.PolicyNotFound, Failure(() => store.DeletePolicy("none")));
            Assert.Equal(SDFailures.PolicyNotFound, Failure(() => store.DeletePolicy(99u)));
            Assert.Equal(SDFailures.PolicyNotFound, Failure(() => store.EnableUserPolicy("none", NetworkInterface.Wired)));
        }

        [Fact]
        public void SeveralPoliciesOfOneName()
        {
            StandInAMTDevice device = Device();
            // Two policies named "block" go onto the device directly, past the store's check for
            // repeated names.
            device.AddPolicy(Xml(Block()));
            device.AddPolicy(Xml(WithFilters("block", 2)));
            IPolicyStore store = StoreWith(device, Web());

            // Updating or deleting by a name held twice fails with PolicyAppearesMoreThanOnce and
            // changes nothing, while DeletePolicy with true removes both and leaves only "web".
            Assert.Equal(SDFailures.PolicyAppearesMoreThanOnce, Failure(() => store.CreateOrUpdatePolicies(new Collection<Policy> { WithFilters("block", 3) })));
            Assert.Equal(SDFailures.PolicyAppearesMoreThanOnce, Failure(() => store.DeletePolicy("block")));
            Assert.Equal(3, store.GetAllPolicies().Count);
            store.DeletePolicy("block", true);
            Assert.Equal("web", Assert.Single(store.GetAllPolicies()).Name);
        }
    }
}
