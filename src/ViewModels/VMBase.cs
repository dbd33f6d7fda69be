using NLog;
using TS.MvvmLight;

namespace WindowsPartitionManager.ViewModels
{
    /// <summary>
    /// Base of the main window, page and dialog view models. Property-change notification, by
    /// name, by caller name or by expression, comes from ViewModelBase. Each view model logs
    /// under its own class name.
    /// </summary>
    public class VMBase : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Logger named after the concrete view model, e.g.
        /// "WindowsPartitionManager.ViewModels.MainWindowVM".
        /// </summary>
        protected readonly ILogger _logger;

        /// <summary>
        /// Hides the toast tip. Created on first use by PageVMBase.ShowToastTips.
        /// </summary>
        protected System.Timers.Timer _timerShowToast;

        #endregion

        public VMBase()
        {
            _logger = LogManager.GetLogger(GetType().FullName);
        }
    }
}
