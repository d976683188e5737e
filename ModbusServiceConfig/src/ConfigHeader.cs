/*
 * Holds an edit flag fixed at construction plus sensor, fermenter and function labels settable
 * only within the assembly.
 */
namespace ModbusServiceConfig
{
	public class ConfigHeader
	{
		public bool IsEditing { get; private set; }		
		
		public string SensorName { get; internal set; }

		public string Fermenter { get; internal set; }
		
		public string Function { get; internal set; }

		public ConfigHeader(bool isEditing)
		{
			IsEditing = isEditing;
		}
	}
}
