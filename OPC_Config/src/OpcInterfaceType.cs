/*
 * Selects the interface kind, OPC or MDA, with none as zero.
 */
namespace OPC_Config
{
    public enum OpcInterfaceType
    {
        none,
        OPC,
        MDA
    }
}
