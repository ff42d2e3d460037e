/*
 * Builds wireless profiles and prints their settings, then runs a System Defense policy lifecycle
 * against one AMT device through its policy store. The policy part runs in order: create two
 * policies, enable one as the user policy and one as the default, read statistics, disable the
 * user policy, then delete both. PrintPolicies and PrintActive report the store's state between
 * steps, and Describe formats each filter for both of them and for the statistics output.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using HLAPI.Wireless;
using Intel.Manageability.Exceptions;
using Intel.Manageability.Impl;
using Intel.Manageability.Stubs;
using Intel.Manageability.SystemDefense;

namespace HLAPI.Example
{
    public static class Program
    {
        public static void Main()
        {
            // Wireless profiles
            UserProfile psk = new UserProfile("office", UserAuthenticationMethod.WPA2_PSK, UserEncryptionMethod.CCMP, "office-passphrase");
            psk.SSID = "OfficeNet";
            Console.WriteLine("{0}: SSID {1}, {2}/{3}", psk.ProfileName, psk.SSID, psk.AuthenticationMethod, psk.EncryptionMethod);
            UserProfile wep = new UserProfile("lab", new List<string> { "abcde" }, 0);
            Console.WriteLine("{0}: {1}, key {2}", wep.ProfileName, wep.EncryptionMethod, wep.Keys[0]);

            Admin1XProfile tls = new Admin1XProfile("corp", AdminEncryptionMethod.CCMP, Admin1XAuthenticationMethod.WPA2_IEEE8021x,
                "alice", SelfSigned("CN=alice"));
            tls.CACertificate = new CACertificate(SelfSigned("CN=Corp Root CA"), "radius.corp.example", ServerCertificateNamesComparison.FullName);
            Console.WriteLine("{0}: {1}, user {2}, CA {3}, server {4}", tls.ProfileName, tls.AuthenticationProtocol,
                tls.UserCredential.UserName, tls.CACertificate.RootCertificate.Subject, tls.CACertificate.ServerCertificateName);
            try
            {
                // The catch prints the message of a refused SSID and the program carries on; if
                // the setter accepts the value, nothing is printed.
                psk.SSID = "#guest";
            }
            catch (ManageabilityIllegalInputException ex)
            {
                Console.WriteLine("Refused: " + ex.Message);
            }

            // System Defense policies on a stand-in AMT device
            StandInAMTDevice device = new StandInAMTDevice("6.0", NetworkInterface.Wired | NetworkInterface.Wireless, 8, 32, 8, 4);
            // The using block disposes the instance manager at its end, so every call on the store
            // it hands out stays inside the block.
            using (AMTInstanceManager instance = new AMTInstanceManager("localhost", device))
            {
                IPolicyStore store = instance.PolicyStore;
                // The inner Filters = { ... } has no new, so it adds to the collection each Policy
                // already holds rather than assigning a new one.
                store.CreateOrUpdatePolicies(new Collection<Policy>
                {
                    new Policy { Name = "web", Filters = { new TCPFilter { Direction = FilterDirection.Both, FlagsOn = TCPFlag.SYN } } },
                    new Policy { Name = "quarantine", antiSpoofingSupport = AntiSpoofingSupport.On, Filters = { new UserFilter { Direction = FilterDirection.Incoming } } }
                });
                PrintPolicies(store);

                store.EnableUserPolicy("web", NetworkInterface.Wired);
                store.EnableDefaultPolicy("quarantine", NetworkInterface.Wired | NetworkInterface.Wireless);
                PrintActive(store);
                device.CountPackets(NetworkInterface.Wired, 0, 12);
                foreach (KeyValuePair<Filter, PolicyStatistics> entry in store.GetStatistics(NetworkInterface.Wired))
                {
                    // The cast throws InvalidCastException if any statistics key is a Filter that
                    // is not a UserFilter.
                    Console.WriteLine("wired statistics: {0} matched {1} packets", Describe((UserFilter)entry.Key), entry.Value.MatchedPackets);
                }

                store.DisableUserPolicy(NetworkInterface.Wired);
                PrintActive(store);

                store.DeletePolicy("web");
                // "web" is already gone, so index 0 is whichever policy the store lists first; an
                // empty store makes the indexer throw ArgumentOutOfRangeException.
                store.DeletePolicy(store.GetAllPolicies()[0].ID);
                PrintPolicies(store);
            }
        }

        private static X509Certificate2 SelfSigned(string subject)
        {
            // Each call makes a fresh ECDsa key, so no two certificates share a key pair.
            CertificateRequest request = new CertificateRequest(subject, ECDsa.Create(), HashAlgorithmName.SHA256);
            // The certificate is valid from now until one year from now and carries its private
            // key.
            return request.CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddYears(1));
        }

        private static string Describe(UserFilter filter)
        {
            TCPFilter tcpFilter = filter as TCPFilter;
            // For a TCPFilter with Direction Both and FlagsOn SYN this gives "Both TCP filter on
            // SYN"; any other UserFilter gives only its direction followed by " filter".
            return tcpFilter == null ? filter.Direction + " filter" : filter.Direction + " TCP filter on " + tcpFilter.FlagsOn;
        }

        private static void PrintPolicies(IPolicyStore store)
        {
            Collection<Policy> policies = store.GetAllPolicies();
            Console.WriteLine("{0} policies", policies.Count);
            foreach (Policy policy in policies)
            {
                Console.WriteLine("  {0} (ID {1}, anti-spoofing {2})", policy.Name, policy.ID, policy.antiSpoofingSupport);
                // The foreach casts each element to UserFilter and throws if a filter is of
                // another type.
                foreach (UserFilter filter in policy.Filters)
                {
                    Console.WriteLine("    " + Describe(filter));
                }
            }
        }

        private static void PrintActive(IPolicyStore store)
        {
            // The loop queries each interface flag on its own, not the combined Wired | Wireless
            // value.
            foreach (NetworkInterface ifc in new[] { NetworkInterface.Wired, NetworkInterface.Wireless })
            {
                Policy user = store.GetEnabledPolicy(ifc, EnablingSource.User);
                Policy byDefault = store.GetEnabledPolicy(ifc, EnablingSource.Default);
                EnablingSource source;
                // The source is printed even when no policy is active.
                Policy active = store.GetActivePolicy(ifc, out source);
                Console.WriteLine("{0}: user {1}, default {2}, active {3} ({4})", ifc, user == null ? "none" : user.Name,
                    byDefault == null ? "none" : byDefault.Name, active == null ? "none" : active.Name, source);
            }
        }
    }
}
