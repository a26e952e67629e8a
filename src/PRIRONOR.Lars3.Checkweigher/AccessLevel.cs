/*
 * Defines three service access levels, Service1 through Service3.
 */
namespace PRIRONOR.Lars3.Checkweigher
{
    public enum AccessLevel
    {
        Service1,
        Service2,
        Service3
    }
}
