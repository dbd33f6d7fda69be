using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.ViewModels
{
    /// <summary>
    /// Base of the view models the main window shows as a tip over the page (TipObject): the
    /// partition task dialogs, the partition analysis and the task list detail. Confirm does
    /// nothing unless overridden; cancel closes the tip.
    /// </summary>
    public class TaskVMBase : VMBase
    {
        #region Commands

        public DelegateCommand ExecuteConfirm
        {
            get
            {
                return new DelegateCommand(OnConfirm, CanConfirm);
            }
        }

        public DelegateCommand ExecuteCancel
        {
            get
            {
                return new DelegateCommand(OnCancel);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called by ExecuteConfirm. Does nothing unless overridden.
        /// </summary>
        protected virtual void OnConfirm()
        {
        }

        /// <summary>
        /// Whether ExecuteConfirm is available. Always, unless overridden.
        /// </summary>
        protected virtual bool CanConfirm()
        {
            return true;
        }

        /// <summary>
        /// Called by ExecuteCancel. The main window answers CancelTipsType by clearing TipsType
        /// and TipObject, which closes this tip.
        /// </summary>
        protected virtual void OnCancel()
        {
            Messenger.Default.Send(MsgType.CancelTipsType, MsgType.CancelTipsType);
        }

        #endregion
    }
}
