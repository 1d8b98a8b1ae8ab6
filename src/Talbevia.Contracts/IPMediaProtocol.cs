/*
 * Transport choices for IP media; each converts to a native DST_PROT value.
 */
namespace Talbevia.Contracts
{
    public enum IPMediaProtocol
    {
        UDP,
        SRT,
        SRTLL,
        TCP
    }
}
