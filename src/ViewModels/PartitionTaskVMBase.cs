using System;
using System.Linq;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.ViewModels
{
    /// <summary>
    /// Base of the partition operation dialogs. The dialog edits NewTask, whose TargetDisk is a
    /// copy of the disk, and confirming hands the task to AddTaskAction, which the partition
    /// manager page sets to its OnAddTask.
    /// </summary>
    public class PartitionTaskVMBase : TaskVMBase
    {
        private TaskInfo _newTask;

        #region Property

        /// <summary>
        /// The task being edited: Source/SourceDisk are the live partition and disk,
        /// Target/TargetDisk the planned layout.
        /// </summary>
        public TaskInfo NewTask { get { return _newTask; } set { if (_newTask != value) { _newTask = value; RaisePropertyChanged("NewTask"); } } }

        /// <summary>
        /// Queues the confirmed task.
        /// </summary>
        public Action<TaskInfo> AddTaskAction { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Hands NewTask to AddTaskAction, then closes the dialog through OnCancel, so an
        /// override of OnCancel also runs after a confirm.
        /// </summary>
        protected override void OnConfirm()
        {
            AddTaskAction?.Invoke(NewTask);
            OnCancel();
        }

        /// <summary>
        /// Drops the unallocated entries under 8 MB from the planned layout. Disks are listed
        /// without partitions under 8 MB, so such gaps would not show after the task runs.
        /// ToList copies the matches because the list is changed inside the loop.
        /// </summary>
        protected void DeleteUnallocated8M()
        {
            foreach (var item in NewTask.TargetDisk.Partitions.Where(p => p.Partition_type == PartitionType.Unallocated && p.Total_size < Constants.Size8M).ToList())
            {
                NewTask.TargetDisk.Partitions.Remove(item);
            }
        }

        #endregion
    }
}
