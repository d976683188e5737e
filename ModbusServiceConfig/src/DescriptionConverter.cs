/*
 * Enum type converter that shows an enum value as the text of its Description attribute, falling
 * back to the member name.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace ModbusServiceConfig
{
	public class DescriptionConverter : EnumConverter
	{
		public DescriptionConverter(Type type)
			: base(type)
		{
		}

		/// <summary>
		/// Only conversion to string is changed; every other destination type goes to the
		/// EnumConverter base.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (value != null)
				{
					// Finds the enum field named by the value; a null value or no matching field
					// yields an empty string.
					FieldInfo fi = value.GetType().GetField(value.ToString());
					if (fi != null)
					{
						DescriptionAttribute[] attributes = ((DescriptionAttribute[])(fi.GetCustomAttributes(typeof(DescriptionAttribute), false)));

						return ((attributes.Length > 0) && (!String.IsNullOrEmpty(attributes[0].Description))) ? attributes[0].Description : value.ToString();
					}
				}

				return string.Empty;
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
