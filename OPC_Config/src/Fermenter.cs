/*
 * Names twelve fermenters plus a none default; Program parses the Fermenter= command-line argument
 * into it.
 */
namespace OPC_Config
{
    public enum Fermenter
    {
        none,
        Fermenter01,
        Fermenter02,
        Fermenter03,
        Fermenter04,
        Fermenter05,
        Fermenter06,
        Fermenter07,
        Fermenter08,
        Fermenter09,
        Fermenter10,
        Fermenter11,
        Fermenter12
    }
}
