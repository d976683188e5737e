/*
 * Access modes for an item; undefined is the zero default.
 */
namespace OPC_Config
{
    public enum OpcItemAccessRight
    {
        undefined,
        Read,
        Write,
        ReadWrite
    }
}
