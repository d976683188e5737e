/*
 * Tags what a configured item is used for; each member carries a Description text, and the numbers
 * are single bits not in listing order.
 */
using System.ComponentModel;

namespace VeldaDor
{
    public enum ItemFunction
    {
		[Description("Not selected")]
		None = 0x0000,
		[Description("Data is saved in database and can be displayed")]
		Value = 0x0004,
		[Description("Metadata/Information can be read by configuration/service")]
		Metadata = 0x0001,
		[Description("Used to send information and log changes in database")]
		Method = 0x0002
    }
}
