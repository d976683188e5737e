/*
 * Declares an empty class with no members and no base type besides object.
 */
namespace BlueVisExport
{
    public class CancelButtonClickEventArgs
    {
    }
}
