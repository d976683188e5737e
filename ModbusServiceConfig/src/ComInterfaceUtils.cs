/*
 * Defines the serial settings a COM interface can take (baud rate, stop bits and parity) and the
 * contract for listing, adding, saving and removing COM lines and interfaces. Baudrate and
 * Stopbits give each value a Description string and name DescriptionConverter as their type
 * converter.
 */
namespace ModbusServiceConfig
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using VeldaDor;

    /// <summary>
    /// Baudrate definition
    /// </summary>
    [TypeConverter(typeof(DescriptionConverter))]
    public enum Baudrate
    {
        /// <summary>
        /// Each member's numeric value equals its rate in baud, so casting Baud_1200 to int gives
        /// 1200, the same number its Description text shows.
        /// </summary>
        [Description("1200")]
        Baud_1200 = 1200,

        [Description("2400")]
        Baud_2400 = 2400,

        [Description("9600")]
        Baud_9600 = 9600,

        [Description("19200")]
        Baud_19200 = 19200,

        [Description("38400")]
        Baud_38400 = 38400,

        [Description("57600")]
        Baud_57600 = 57600,

        [Description("115200")]
        Baud_115200 = 115200
    }

    /// <summary>
    /// Stop bits definition
    /// </summary>
    [TypeConverter(typeof(DescriptionConverter))]
    public enum Stopbits
    {
        /// <summary>
        /// Values equal the stop bit count, so (int)Bits_2 is 2.
        /// </summary>
        [Description("1")]
        Bits_1 = 1,
        [Description("2")]
        Bits_2 = 2,
    }

    /// <summary>
    /// Parity definition
    /// </summary>
    public enum Parity
    {
        /// <summary>
        /// Lowercase names with explicit values 0 to 2; unlike the two enums above, this one has no
        /// Description or type converter.
        /// </summary>
        none = 0,
        even = 1,
        odd = 2,
    }

    public interface IComInterfaceConfigData
    {
        IEnumerable<string> GetAvailableComPorts();
        IEnumerable<ComLine> GetComLines();
        IEnumerable<CommInterface> GetComInterfaces();
        void SaveData();
        ComLine AddNewComLine();
        /// <summary>
        /// CanRemove is a query separate from Remove(ComLine), which reports its own success as a
        /// bool.
        /// </summary>
        bool CanRemove(ComLine comLine);
        List<string> GetConnectedSensors(ComLine comLine);
        CommInterface AddComInterface(string comPort);
        bool Remove(ComLine comLine);
        bool Remove(CommInterface commInterface);
    }
}
