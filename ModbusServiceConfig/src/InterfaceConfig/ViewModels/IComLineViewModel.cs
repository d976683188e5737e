/*
 * Describes a view model that edits one ComLine: its name, port and interface type, a read-only
 * LineNumber, a settable list of ports left for the line, a HasChanges flag, Save or SaveCommand,
 * and its Parent.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace ModbusServiceConfig.InterfaceConfig.ViewModels
{
    using VeldaDor;

    public interface IComLineViewModel
    {
        ComLine ComLine { get; }

        string ComPort { get; set; }

        bool HasChanges { get; set; }

        InterfaceType InterfaceType { get; set; }

        int LineNumber { get; }

        string Name { get; set; }

        InterfaceConfigViewModel Parent { get; } 
        
        IEnumerable<string> RemainingPortsForLine { get; set; }

        ICommand SaveCommand { get; }

        void Save();
    }
}
