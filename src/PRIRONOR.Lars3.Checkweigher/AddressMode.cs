/*
 * Tells whether a configured host is IPv4 address text or a DNS name.
 */
namespace PRIRONOR.Lars3.Checkweigher
{
    public enum AddressMode
    {
        IpAddress,
        DnsName
    }
}
