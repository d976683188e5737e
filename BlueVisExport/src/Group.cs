/*
 * Holds a group name set once at construction.
 */
namespace BlueVisExport
{
    public class Group
    {
        public string Name { get; private set; }

        public Group(string name)
        {
            Name = name;
        }
    }
}
