/*
 * Pairs a hash string and template name with a CustomModbusConfig built from a CustomModbus; the
 * parameterless constructor leaves all three null.
 */
using VeldaDor;

namespace ModbusServiceConfig
{
	public class CustomModbusTemplate
	{
		public string HashValue { get; set; }
		public string TemplateName { get; set; }
		public CustomModbusConfig CustomModbusConf { get; set; }

		public CustomModbusTemplate() { }
		public CustomModbusTemplate(CustomModbus customModbus)
		{
			CustomModbusConf = new CustomModbusConfig(customModbus);
		}
	}
}
