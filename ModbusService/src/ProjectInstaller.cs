using System.ServiceProcess;

namespace ModbusService
{
    /// <summary>
    /// Projektinstaller
    /// </summary>
    public partial class ProjectInstaller
    {
        #region Variables and Properties

        /// <summary>
        /// BlueSpectro Prozessinstaller
        /// </summary>
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller;

        /// <summary>
        /// Service installer
        /// </summary>
        private System.ServiceProcess.ServiceInstaller serviceInstaller;

        #endregion Variables and Properties
    }
}
