/*
 * Describes a view model that edits one CommInterface: its port and interface type, serial
 * settings typed by the Baudrate, Parity and Stopbits enums, a HasChanges flag, Save or
 * SaveCommand, and its Parent.
 */
using System.Windows.Input;

namespace ModbusServiceConfig.InterfaceConfig.ViewModels
{
    using VeldaDor;

    public interface IComInterfaceViewModel
    {
        Baudrate Baudrate { get; set; }

        CommInterface ComInterface { get; }

        string ComPort { get; set; }

        bool HasChanges { get; set; }

        InterfaceType InterfaceType { get; set; }

        InterfaceConfigViewModel Parent { get; }

        Parity Parity { get; set; }

        ICommand SaveCommand { get; }

        Stopbits SelectedStopbits { get; set; }

        void Save();
    }
}
