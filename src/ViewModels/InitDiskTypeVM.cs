/*
 * Lets the user choose MBR or GPT for a disk being initialised. The view shows the source disk,
 * and IsInitMbr starts true, so MBR is the default. Confirming writes the choice to the task's
 * target disk before the base confirm runs.
 */
using System.ComponentModel.Design;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.ViewModels
{
    public class InitDiskTypeVM : PartitionTaskVMBase
    {
        private DiskInfo _initDiskInfo;
        public bool IsInitMbr
        {
            get { return _isInitMbr; }
            set { _isInitMbr = value; RaisePropertyChanged(nameof(IsInitMbr));
        }
    }

        public DiskInfo InitDiskInfo
        {
            get { return _initDiskInfo; }
            set
            {
                _initDiskInfo = value;
                RaisePropertyChanged(nameof(InitDiskInfo));
            }
        }
        private bool _isInitMbr=true;

        public InitDiskTypeVM(TaskInfo task)
        {
            NewTask = task;
            InitDiskInfo = task.SourceDisk;
        }

        protected override void OnConfirm()
        {
            // The chosen table type goes onto TargetDisk, not onto the SourceDisk that the view
            // displays.
            NewTask.TargetDisk.Dpt_type = IsInitMbr ? PartitionTableType.MBR : PartitionTableType.GPT;
            base.OnConfirm();
        }
    }
}
