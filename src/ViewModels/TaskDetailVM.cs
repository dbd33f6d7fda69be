using System;
using System.Collections.ObjectModel;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.ViewModels
{
    /// <summary>
    /// Tip that lists the queued tasks before they run. Confirming starts the run through
    /// ExecuteTaskAction; cancelling closes the tip and keeps the queue.
    /// </summary>
    public class TaskDetailVM : TaskVMBase
    {
        private ObservableCollection<TaskInfo> _taskList;
        private int _taskListExecCount;

        #region Property

        /// <summary>
        /// The queued tasks, in the order they run.
        /// </summary>
        public ObservableCollection<TaskInfo> TaskList { get { return _taskList; } set { if (_taskList != value) { _taskList = value; RaisePropertyChanged("TaskList"); } } }

        /// <summary>
        /// Number of tasks that will run.
        /// </summary>
        public int TaskListExecCount { get { return _taskListExecCount; } set { if (_taskListExecCount != value) { _taskListExecCount = value; RaisePropertyChanged("TaskListExecCount"); } } }

        /// <summary>
        /// Starts the run. The partition manager page sets it to its OnStartTask, which also
        /// closes this tip.
        /// </summary>
        public Action ExecuteTaskAction { get; set; }

        #endregion

        protected override void OnConfirm()
        {
            ExecuteTaskAction?.Invoke();
        }
    }
}
