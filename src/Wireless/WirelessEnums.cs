/*
 * Declares the option sets for the wireless profile and capability types: user and admin
 * authentication and encryption methods, 802.1X methods and EAP protocols, how a server
 * certificate name is matched, and port types.
 */
namespace HLAPI.Wireless
{
    public enum UserAuthenticationMethod
    {
        OpenSystem = 2,
        WPA_PSK = 4,
        WPA2_PSK = 6
    }

    public enum UserEncryptionMethod
    {
        Unknown = 1,
        WEP = 2,
        TKIP = 3,
        CCMP = 4,
        None = 5
    }

    /// <summary>
    /// Names shared with UserAuthenticationMethod keep the same numbers, so WPA_PSK is 4 and
    /// WPA2_PSK is 6 in both enums.
    /// </summary>
    public enum AdminAuthenticationMethod
    {
        WPA_PSK = 4,
        WPA2_PSK = 6
    }

    public enum Admin1XAuthenticationMethod
    {
        WPA_IEEE8021x = 5,
        WPA2_IEEE8021x = 7
    }

    public enum AdminEncryptionMethod
    {
        TKIP = 3,
        CCMP = 4
    }

    public enum AuthenticationProtocol
    {
        EAP_TLS = 0,
        EAP_TTLS_MSCHAPv2 = 1,
        PEAP_MSCHAPv2 = 2,
        EAP_GTC = 3,
        EAP_FAST_MSCHAPv2 = 4,
        EAP_FAST_GTC = 5,
        EAP_MD5 = 6,
        EAP_PSK = 7,
        EAP_SIM = 8,
        EAP_AKA = 9,
        EAP_FAST_TLS = 10
    }

    public enum ServerCertificateNamesComparison
    {
        FullName = 2,
        DomainSuffix = 3
    }

    /// <summary>
    /// With no explicit values, Wired is 0 and Wireless is 1.
    /// </summary>
    public enum PortType
    {
        Wired,
        Wireless
    }
}
