/*
 * Checks the wireless profile types: how the UserProfile and Admin1XProfile constructors pick
 * authentication, encryption and EAP protocol from the arguments given, and which names, SSIDs,
 * WEP keys, passphrases, PSK values, PACs, credentials and roaming identities they refuse.
 * Profiles, CA certificates, PACs and capability sets are also checked to compare by value, with
 * matching hash codes. Certificates are made in memory with CertificateRequest over a fresh ECDSA
 * key, and every refusal is checked as ManageabilityIllegalInputException.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using HLAPI.Wireless;
using Intel.Manageability.Exceptions;
using Xunit;

namespace HLAPI.Tests
{
    public class WirelessTests
    {
        /// <summary>
        /// Static, so one self-signed root is created for the class and reused by every test that
        /// needs a root.
        /// </summary>
        private static readonly X509Certificate2 Root = SelfSigned("CN=Test Root");

        private static X509Certificate2 SelfSigned(string subject)
        {
            // CreateSelfSigned gives a certificate whose issuer equals its subject, so these pass
            // where a self-issued root is required.
            CertificateRequest request = new CertificateRequest(subject, ECDsa.Create(), HashAlgorithmName.SHA256);
            // The validity window runs from a day before to a day after now, so the certificate is
            // valid while the tests run.
            return request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        }

        [Fact]
        public void UserProfilesOpenWepAndPsk()
        {
            // A profile built from a name alone is open system with no encryption.
            UserProfile open = new UserProfile("home");
            open.SSID = "HomeNet";
            Assert.Equal(UserAuthenticationMethod.OpenSystem, open.AuthenticationMethod);
            Assert.Equal(UserEncryptionMethod.None, open.EncryptionMethod);
            Assert.Equal("HomeNet", open.SSID);

            // A 5-character WEP key comes back as the hex of its bytes ("abcde" becomes
            // "6162636465"), while the 10-character key is kept as given, and key index 1 is
            // stored as unsigned.
            UserProfile wep = new UserProfile("wep", new List<string> { "abcde", "0123456789" }, 1);
            Assert.Equal(UserEncryptionMethod.WEP, wep.EncryptionMethod);
            Assert.Equal(new List<string> { "6162636465", "0123456789" }, wep.Keys);
            Assert.Equal(1u, wep.KeyIndex);

            UserProfile psk = new UserProfile("office", UserAuthenticationMethod.WPA2_PSK, UserEncryptionMethod.CCMP, "secret-passphrase");
            Assert.Equal(UserAuthenticationMethod.WPA2_PSK, psk.AuthenticationMethod);
            Assert.Equal("secret-passphrase", psk.PSKPassphrase);

            // A PSK given as 32 bytes is kept as PSKValue; 16 bytes is refused further down.
            UserProfile pskValue = new UserProfile("office", UserAuthenticationMethod.WPA_PSK, UserEncryptionMethod.TKIP, new byte[32]);
            Assert.Equal(32, pskValue.PSKValue.Length);

            // A 9-character WEP key is refused.
            Assert.Throws<ManageabilityIllegalInputException>(() => new UserProfile("wep", new List<string> { "abcdefghi" }, 0));
        }

        [Fact]
        public void Admin1XProfilesTlsAndPeap()
        {
            X509Certificate2 client = SelfSigned("CN=client");
            // The constructor that takes a user name and a client certificate yields EAP-TLS.
            Admin1XProfile tls = new Admin1XProfile("corp", AdminEncryptionMethod.CCMP, Admin1XAuthenticationMethod.WPA2_IEEE8021x, "alice", client);
            tls.CACertificate = new CACertificate(Root);
            tls.IsPrimary = true;
            Assert.Equal(AuthenticationProtocol.EAP_TLS, tls.AuthenticationProtocol);
            Assert.Equal("alice", tls.UserCredential.UserName);
            Assert.Same(client, tls.ClientCertificate);
            // Setting a credential that carries a password on this TLS profile is refused.
            Assert.Throws<ManageabilityIllegalInputException>(() => tls.UserCredential = new UserCredential("alice", "pwd", null));

            Admin1XProfile peap = new Admin1XProfile("corp2", AdminEncryptionMethod.TKIP, Admin1XAuthenticationMethod.WPA_IEEE8021x,
                AuthenticationProtocol.PEAP_MSCHAPv2, new UserCredential("bob", "pwd", "CORP"));
            peap.RoamingIdentity = "anonymous";
            Assert.Equal(AuthenticationProtocol.PEAP_MSCHAPv2, peap.AuthenticationProtocol);
            Assert.Equal("CORP", peap.UserCredential.Domain);

            // A full credential together with a client certificate yields EAP-FAST with TLS, and a
            // PAC may be set on it.
            Admin1XProfile fastTls = new Admin1XProfile("corp3", AdminEncryptionMethod.CCMP, Admin1XAuthenticationMethod.WPA2_IEEE8021x,
                new UserCredential("carol", "pwd", "CORP"), client);
            fastTls.PAC = new PAC(new byte[] { 1, 2, 3 });
            Assert.Equal(AuthenticationProtocol.EAP_FAST_TLS, fastTls.AuthenticationProtocol);

            // EAP_FAST_TLS with a name-only credential and no client certificate is refused.
            Assert.Throws<ManageabilityIllegalInputException>(() => new Admin1XProfile("corp", AdminEncryptionMethod.CCMP,
                Admin1XAuthenticationMethod.WPA2_IEEE8021x, AuthenticationProtocol.EAP_FAST_TLS, new UserCredential("bob")));
        }

        [Fact]
        public void CACertificateTakesOnlyASelfIssuedRoot()
        {
            // A CA certificate built from a root alone has no server name; passing a name also
            // records how it is compared.
            CACertificate plain = new CACertificate(Root);
            Assert.Same(Root, plain.RootCertificate);
            Assert.Null(plain.ServerCertificateName);

            CACertificate named = new CACertificate(Root, "radius.example.com", ServerCertificateNamesComparison.FullName);
            Assert.Equal("radius.example.com", named.ServerCertificateName);
            Assert.Equal(ServerCertificateNamesComparison.FullName, named.ServerCertificateNameComparison);

            CertificateRequest request = new CertificateRequest("CN=leaf", ECDsa.Create(), HashAlgorithmName.SHA256);
            // Create with a different issuer name and a separate signing key gives a certificate
            // whose issuer differs from its subject; CACertificate refuses it, as it refuses null
            // and an empty server name.
            X509Certificate2 leaf = request.Create(new X500DistinguishedName("CN=issuer"), X509SignatureGenerator.CreateForECDsa(ECDsa.Create()),
                DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1), new byte[] { 7 });
            Assert.Throws<ManageabilityIllegalInputException>(() => new CACertificate(leaf));
            Assert.Throws<ManageabilityIllegalInputException>(() => new CACertificate(null));
            Assert.Throws<ManageabilityIllegalInputException>(() => new CACertificate(Root, "", ServerCertificateNamesComparison.DomainSuffix));
        }

        [Fact]
        public void ProfilesCertificatesAndCapabilitiesCompareByValue()
        {
            // Equal WEP keys or equal PSK bytes make equal profiles with equal hash codes, so list
            // and array contents are compared, not references.
            Assert.True(new UserProfile("wep", new List<string> { "abcde" }, 0) == new UserProfile("wep", new List<string> { "abcde" }, 0));
            Assert.True(new UserProfile("wep", new List<string> { "abcde" }, 0) != new UserProfile("wep", new List<string> { "abcdf" }, 0));
            Assert.True(new UserProfile("p", UserAuthenticationMethod.WPA_PSK, UserEncryptionMethod.TKIP, new byte[32])
                == new UserProfile("p", UserAuthenticationMethod.WPA_PSK, UserEncryptionMethod.TKIP, new byte[32]));
            Assert.Equal(new UserProfile("wep", new List<string> { "abcde" }, 0).GetHashCode(), new UserProfile("wep", new List<string> { "abcde" }, 0).GetHashCode());
            Assert.Equal(new UserProfile("p", UserAuthenticationMethod.WPA_PSK, UserEncryptionMethod.TKIP, new byte[32]).GetHashCode(),
                new UserProfile("p", UserAuthenticationMethod.WPA_PSK, UserEncryptionMethod.TKIP, new byte[32]).GetHashCode());

            X509Certificate2 client = SelfSigned("CN=client");
            Admin1XProfile first = new Admin1XProfile("corp", AdminEncryptionMethod.CCMP, Admin1XAuthenticationMethod.WPA2_IEEE8021x, "alice", client);
            Admin1XProfile second = new Admin1XProfile("corp", AdminEncryptionMethod.CCMP, Admin1XAuthenticationMethod.WPA2_IEEE8021x, "alice", client);
            first.CACertificate = new CACertificate(Root, "radius", ServerCertificateNamesComparison.DomainSuffix);
            second.CACertificate = new CACertificate(Root, "radius", ServerCertificateNamesComparison.DomainSuffix);
            // Two profiles built alike, with separately made but equal CA certificates, are equal
            // both by operator and by Equals.
            Assert.True(first == second);
            Assert.True(first.Equals((object)second));
            first.UserCredential = second.UserCredential = null;
            // Hash codes still match after both credentials are cleared, and IsPrimary alone is
            // enough to make the profiles differ.
            Assert.Equal(first.GetHashCode(), second.GetHashCode());
            second.IsPrimary = true;
            Assert.True(first != second);
            // A CA certificate with a server name differs from one without.
            Assert.True(new CACertificate(Root) != new CACertificate(Root, "radius", ServerCertificateNamesComparison.FullName));

            UserCapabilities user = new UserCapabilities();
            user.SupportedAuthenticationMethods = new List<UserAuthenticationMethod> { UserAuthenticationMethod.OpenSystem, UserAuthenticationMethod.WPA2_PSK };
            user.SupportedEncryptionMethods = new List<UserEncryptionMethod> { UserEncryptionMethod.CCMP };
            UserCapabilities sameUser = new UserCapabilities();
            sameUser.SupportedAuthenticationMethods = new List<UserAuthenticationMethod> { UserAuthenticationMethod.WPA2_PSK, UserAuthenticationMethod.OpenSystem };
            sameUser.SupportedEncryptionMethods = new List<UserEncryptionMethod> { UserEncryptionMethod.CCMP };
            // The authentication methods are listed in a different order yet compare equal, so
            // list order is not part of equality.
            Assert.True(user == sameUser);

            AdminCapabilities admin = new AdminCapabilities();
            admin.SupportedEncryptionMethods = new List<AdminEncryptionMethod> { AdminEncryptionMethod.TKIP };
            Admin1XCapabilities admin1X = new Admin1XCapabilities();
            admin1X.SupportedPortTypes = new List<PortType> { PortType.Wireless };
            WirelessCapabilities all = new WirelessCapabilities { UserCapabilities = user, AdminCapabilities = admin, Admin1XCapabilities = admin1X };
            WirelessCapabilities same = new WirelessCapabilities { UserCapabilities = sameUser, AdminCapabilities = admin, Admin1XCapabilities = admin1X };
            Assert.True(all == same);
            // "same" shares its admin and 802.1X objects with "all", so these assignments change
            // both sides alike and the hash codes stay equal.
            same.AdminCapabilities.SupportedEncryptionMethods = new List<AdminEncryptionMethod> { AdminEncryptionMethod.TKIP };
            same.Admin1XCapabilities.SupportedPortTypes = new List<PortType> { PortType.Wireless };
            Assert.Equal(all.GetHashCode(), same.GetHashCode());
            // Changing sameUser's encryption list changes its hash code.
            sameUser.SupportedEncryptionMethods = new List<UserEncryptionMethod> { UserEncryptionMethod.TKIP };
            Assert.NotEqual(user.GetHashCode(), sameUser.GetHashCode());
            admin1X.SupportedPortTypes = new List<PortType> { PortType.Wired };
            // admin1X is the object "all" already holds, so both still share it; they differ here
            // because of sameUser's changed encryption list.
            same.Admin1XCapabilities = admin1X;
            Assert.True(all != same);
            // An empty AdminCapabilities differs from one that lists a method.
            Assert.True(new AdminCapabilities() != admin);
        }

        /// <summary>
        /// An empty name, one longer than 32 characters, and names containing "/" or "*" are
        /// refused.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("a-profile-name-longer-than-32-chars")]
        [InlineData("bad/name")]
        [InlineData("bad*name")]
        public void ProfileNameRules(string name)
        {
            Assert.Throws<ManageabilityIllegalInputException>(() => new UserProfile(name));
        }

        /// <summary>
        /// A leading "#" or space, a trailing "$", a "[" inside, or more than 32 characters are
        /// refused; "#" and spaces inside are allowed, and null is accepted and read back as null.
        /// </summary>
        [Theory]
        [InlineData("#net", false)]
        [InlineData(" net", false)]
        [InlineData("net$", false)]
        [InlineData("ne[t", false)]
        [InlineData("an-ssid-that-is-longer-than-32-chars", false)]
        [InlineData("Office Net #2", true)]
        [InlineData(null, true)]
        public void SsidRules(string ssid, bool valid)
        {
            UserProfile profile = new UserProfile("p");
            if (valid)
            {
                profile.SSID = ssid;
                Assert.Equal(ssid, profile.SSID);
            }
            else
            {
                Assert.Throws<ManageabilityIllegalInputException>(() => profile.SSID = ssid);
            }
        }

        /// <summary>
        /// A passphrase that is too short, one over 63 characters, or one containing ":" or "," is
        /// refused.
        /// </summary>
        [Theory]
        [InlineData("short")]
        [InlineData("a-passphrase-that-is-longer-than-sixty-three-characters-is-refused-here")]
        [InlineData("pass:word")]
        [InlineData("pass,word")]
        public void PskPassphraseRules(string passphrase)
        {
            Assert.Throws<ManageabilityIllegalInputException>(() =>
                new UserProfile("p", UserAuthenticationMethod.WPA_PSK, UserEncryptionMethod.TKIP, passphrase));
        }

        [Fact]
        public void PskNeedsPskMethodAndTkipOrCcmp()
        {
            // A passphrase needs a PSK authentication method with TKIP or CCMP encryption, and a
            // 16-byte PSK value is refused.
            Assert.Throws<ManageabilityIllegalInputException>(() =>
                new UserProfile("p", UserAuthenticationMethod.OpenSystem, UserEncryptionMethod.CCMP, "passphrase1"));
            Assert.Throws<ManageabilityIllegalInputException>(() =>
                new UserProfile("p", UserAuthenticationMethod.WPA2_PSK, UserEncryptionMethod.WEP, "passphrase1"));
            Assert.Throws<ManageabilityIllegalInputException>(() =>
                new UserProfile("p", UserAuthenticationMethod.WPA2_PSK, UserEncryptionMethod.CCMP, new byte[16]));
        }

        [Fact]
        public void PacOnlyWithEapFast()
        {
            Admin1XProfile peap = new Admin1XProfile("p", AdminEncryptionMethod.CCMP, Admin1XAuthenticationMethod.WPA2_IEEE8021x,
                AuthenticationProtocol.PEAP_MSCHAPv2, new UserCredential("bob", "pwd", null));
            // A non-empty PAC is refused on a PEAP profile and an empty one is accepted; on
            // EAP-FAST with GTC a PAC is kept and compares equal by content.
            Assert.Throws<ManageabilityIllegalInputException>(() => peap.PAC = new PAC(new byte[] { 1 }));
            peap.PAC = new PAC(new byte[0]);

            Admin1XProfile fast = new Admin1XProfile("p", AdminEncryptionMethod.CCMP, Admin1XAuthenticationMethod.WPA2_IEEE8021x,
                AuthenticationProtocol.EAP_FAST_GTC, new UserCredential("bob", "pwd", null));
            fast.PAC = new PAC(new byte[] { 1 });
            Assert.True(fast.PAC == new PAC(new byte[] { 1 }));
        }

        [Fact]
        public void RoamingIdentityRules()
        {
            Admin1XProfile peap = new Admin1XProfile("p", AdminEncryptionMethod.CCMP, Admin1XAuthenticationMethod.WPA2_IEEE8021x,
                AuthenticationProtocol.EAP_TTLS_MSCHAPv2, new UserCredential("bob", "pwd", null));
            // 80 characters is accepted as a roaming identity and 81 is refused; the TLS profile
            // refuses any roaming identity.
            peap.RoamingIdentity = new string('r', 80);
            Assert.Throws<ManageabilityIllegalInputException>(() => peap.RoamingIdentity = new string('r', 81));

            Admin1XProfile tls = new Admin1XProfile("p", AdminEncryptionMethod.CCMP, Admin1XAuthenticationMethod.WPA2_IEEE8021x, "alice", SelfSigned("CN=c"));
            Assert.Throws<ManageabilityIllegalInputException>(() => tls.RoamingIdentity = "anonymous");
        }
    }
}
