/*
 * Item quality levels with explicit numeric values 0, 64 and 192.
 */
namespace OPC_Config
{
    public enum OpcItemQuality
    {
        Bad = 0,
        Uncertain = 64,
        Good = 192
    }
}
