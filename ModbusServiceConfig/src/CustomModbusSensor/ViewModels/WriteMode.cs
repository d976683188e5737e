/*
 * Lists five write modes, Constant through ChangeModbusId, implicitly numbered 0 to 4.
 */
#nullable enable

using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;

namespace ModbusServiceConfig.CustomModbusSensor.ViewModels
{
    public enum WriteMode { Constant, Sensor, SingleWrite, ReadOnly, ChangeModbusId }
}
