/*
 * Holds a fermenter name set once at construction.
 */
namespace BlueVisExport
{
    public class Fermenter
    {
        public string Name { get; private set; }

        public Fermenter(string name)
        {
            Name = name;
        }
    }
}
