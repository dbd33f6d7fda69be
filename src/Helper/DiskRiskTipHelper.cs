using System.Collections.Generic;
using System.Linq;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// What the buttons of the disk risk tips do, and the reports of where those tips led. The
    /// tips themselves are shown by MainWindowVM (empty disk, partition space, disk health).
    /// </summary>
    public static class DiskRiskTipHelper
    {
        #region 场景来源

        /// <summary>
        /// The user went on from the partition-space tip.
        /// </summary>
        private static bool _isFromSpacePopUp;

        /// <summary>
        /// The user went from the empty-disk tip to disk cloning.
        /// </summary>
        private static bool _isFromDiskNullToCloneDisk;

        /// <summary>
        /// The user went from the empty-disk tip to system migration.
        /// </summary>
        private static bool _isFromDiskNullToMigrateOS;

        /// <summary>
        /// The extend task about to open comes from the partition-space tip. ExtendPartitionTaskVM
        /// copies it into the task and clears it on cancel.
        /// </summary>
        public static bool IsLimitDiskNexDetail { get; set; }

        #endregion

        #region 弹窗按钮

        /// <summary>
        /// Empty-disk tip: go to system migration.
        /// </summary>
        public static void MigrateOS(DiskInfo sourceDisk, DiskInfo targetDisk)
        {
            _isFromDiskNullToMigrateOS = true;
            GAHelper.SendGAReport(GACategory.Disk_Null_Space_Pop, GAction.Scene_ToClone, "MigrateOS");
            DispatcherHelper.SyncRunOnUI(() => Messenger.Default.Send(MsgType.MigrateOS, MsgType.MigrateOS));
        }

        /// <summary>
        /// Empty-disk tip: go to cloning the system disk.
        /// </summary>
        public static void DiskToClone(DiskInfo sourceDisk, DiskInfo targetDisk)
        {
            _isFromDiskNullToCloneDisk = true;
            GAHelper.SendGAReport(GACategory.Disk_Null_Space_Pop, GAction.Scene_ToClone, "CloneDisk");
            DispatcherHelper.SyncRunOnUI(() => Messenger.Default.Send(MsgType.DiskCloneToSysData, MsgType.DiskCloneToSysData));
        }

        /// <summary>
        /// Disk-health tip: open the health view of the disk, on its system partition (or its
        /// first partition).
        /// </summary>
        public static void DiskHealthyDetail(DiskInfo disk, DiskRiskTipViewType viewType, ErrorCode failResult)
        {
            GAHelper.SendGAReport(GACategory.Disk_Damage_Pop, GAction.Disk_Damage_Detail, $"{viewType}_{failResult}");
            PartitionInfo partition = disk.Partitions.FirstOrDefault(p => p.Is_system_partition) ?? disk.Partitions.FirstOrDefault();
            Messenger.Default.Send<object>(new PartitionAnalysTaskVM(partition), MsgType.PartitionAnalys);
        }

        /// <summary>
        /// Partition-space tip: go to the partition manager page. The tip's disk holds only the
        /// partition it is about.
        /// </summary>
        public static void OverLimitDiskDetail(DiskInfo disk, DiskRiskTipViewType viewType, ErrorCode failResult)
        {
            _isFromSpacePopUp = true;
            GAHelper.SendGAReport(GACategory.Disk_Space_Pop, GAction.Disk_Space_Detail, $"{viewType}_{failResult}");
            Messenger.Default.Send(GetDiskAndPartitionId(disk), MsgType.DiskOverLimitToManager);
        }

        /// <summary>
        /// Partition-space tip: go to the partition manager page and start extending the
        /// partition.
        /// </summary>
        public static void OverLimitDiskNexDetail(DiskInfo disk)
        {
            _isFromSpacePopUp = true;
            IsLimitDiskNexDetail = true;
            GAHelper.SendGAReport(GACategory.Disk_Space_Pop, GAction.Disk_Space_Trans, disk.Partitions.FirstOrDefault()?.Mount_point ?? BussinessConstant.Null);
            List<string> ids = GetDiskAndPartitionId(disk);
            Messenger.Default.Send(ids, MsgType.DiskOverLimitToManager);
            Messenger.Default.Send(ids, MsgType.DiskOverLimitToNext);
        }

        /// <summary>
        /// Disk id then partition id, as the DiskOverLimitTo* messages carry them.
        /// </summary>
        private static List<string> GetDiskAndPartitionId(DiskInfo disk)
        {
            return new List<string> { disk.Device_id, disk.Partitions.FirstOrDefault()?.Device_id };
        }

        #endregion

        #region 注册转化

        /// <summary>
        /// On registration: reports it once if the user came through the partition-space tip.
        /// </summary>
        public static void GASpacePopUpAndDiskSpaceRegister()
        {
            if (_isFromSpacePopUp)
            {
                _isFromSpacePopUp = false;
                GAHelper.SendGAReport(GACategory.Disk_Space_Pop, GAction.Disk_Space_Register, BussinessConstant.Null);
            }
        }

        /// <summary>
        /// On registration: reports it once if the user went from the empty-disk tip to cloning.
        /// </summary>
        public static void GADiskNullAndDiskSpaceRegisterToCloneDisk()
        {
            if (_isFromDiskNullToCloneDisk)
            {
                _isFromDiskNullToCloneDisk = false;
                GAHelper.SendGAReport(GACategory.Disk_Null_Space_Pop, GAction.Disk_Null_Trans, "CloneDisk");
            }
        }

        /// <summary>
        /// On registration: reports it once if the user went from the empty-disk tip to system
        /// migration.
        /// </summary>
        public static void GADiskNullPopUpAndDiskNullTransrToMigrateOS()
        {
            if (_isFromDiskNullToMigrateOS)
            {
                _isFromDiskNullToMigrateOS = false;
                GAHelper.SendGAReport(GACategory.Disk_Null_Space_Pop, GAction.Disk_Null_Trans, "MigrateOS");
            }
        }

        #endregion
    }
}
