/*
 * Runs partition commands: selecting a partition and starting its Extend operation, blocking empty
 * context menus, and reloading disk data from the named-pipe client. OnAutoResizePartition and
 * OnAutoCommand both select a partition, mark it selected, ask PartitionMenuConverter for its
 * operations and pass the first Extend one to OnPartitionOperation. RefreshDiskInfos clears task
 * and analytics state, copies the disks and trims MBR unallocated gaps. It saves the result as
 * OriginDiskInfos, then selects the system partition and may start a pending analysis.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WindowsPartitionManager.Converters;
using WindowsPartitionManager.Dialogs;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.Properties;
using WindowsPartitionManager.Views;
using System.Windows.Media.Animation;
using System.Xaml;
using System.Windows.Shell;
using System.Windows.Forms;
using DataObject = System.Windows.DataObject;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace WindowsPartitionManager.ViewModels
{
    /// <summary>
    /// Partition Manager Page界面上函数的定义、命令绑定
    /// </summary>
    public partial class PartitionManagerPageVM : PageVMBase
    {
        #region 命令命令方法

        private void OnAutoResizePartition(List<string> args, bool isNeedExcute)
        {
            // args must hold exactly a disk id then a partition id; null or any other count
            // returns without doing anything.
            if (args?.Count != 2)
            {
                return;
            }

            var diskId = args[0];
            var partId = args[1];

            // When not executing, the page only returns to the partition manager main view; the
            // lookup below runs only when isNeedExcute is true.
            if (!isNeedExcute)
            {
                OnBackToMain(OperateType.PartitionManager);
            }

            if (isNeedExcute)
            {
                var disk = DiskInfos.FirstOrDefault(p => p.Device_id == diskId);
                // Both lookups match by Device_id; if either the disk or the partition is missing,
                // nothing is selected.
                var part = disk?.Partitions.FirstOrDefault(p => p.Device_id == partId);
                if (disk != null && part != null)
                {
                    OnPartitionSelected(part);
                    part.IsSelected = true;

                    var converter = new PartitionMenuConverter();
                    var operations = converter.GetPartitionOperations(part);
                    // Only the first Extend operation is used; if none is offered, the selection
                    // still changes but no operation starts.
                    var operation = operations?.FirstOrDefault(s => s.Type == PartitionOperationType.Extend);
                    if (operation != null)
                    {
                        OnPartitionOperation(operation);
                    }
                }
            }
        }

        private void OnAutoCommand(object obj)
        {
            if (obj is PartitionInfo info)
            {
                OnPartitionSelected(info);
                info.IsSelected = true;

                var converter = new PartitionMenuConverter();
                var operations = converter.GetPartitionOperations(info);
                var operation = operations?.FirstOrDefault(s => s.Type == PartitionOperationType.Extend);
                if (operation != null)
                {
                    OnPartitionOperation(operation);
                }
            }
        }

        public void ContextMenuOpeningCmd(object sender, ContextMenuEventArgs e)
        {
            // The menu is suppressed when the current target has no operations, and a null list
            // counts as none. The target is the partition when one is selected, otherwise the
            // disk.
            if ((CurrentPartition != null &&
                 new PartitionMenuConverter().GetPartitionOperations(CurrentPartition)?.Any() != true) ||
                (CurrentPartition == null &&
                 new PartitionMenuConverter().GetPartitionOperations(CurrentDisk)?.Any() != true))
            {
                e.Handled = true;
            }
        }

        private void RefreshDiskInfos()
        {
            // Earlier analytics data and task queues are cleared before reloading, so stale tasks
            // never survive a refresh.
            GABizHelper.DicSendDiskInfos.Clear();
            TaskList?.Clear();
            _taskResumeList?.Clear();

            NativeHelper.Reset();
            IsExecuteTasking = false;
            DiskInfos = new ObservableCollection<DiskInfo>(NamedPipeClient.Instance.DiskInfos);
            foreach (var disk in this.DiskInfos)
            {

                if (disk.Dpt_type == PartitionTableType.MBR)
                {
                    // ToList takes a snapshot because the loop removes items from disk.Partitions
                    // while iterating.
                    foreach (var p in disk.Partitions.Where(s => s.Partition_type == PartitionType.Unallocated).ToList())
                    {
                        // Each MBR gap loses 1 MB at each end. A 10 MB gap at offset 0 becomes 8
                        // MB at offset 1 MB and is kept, because 8 MB is not below the limit. A 9
                        // MB gap becomes 7 MB and is removed.
                        p.Disk_offset += Constants.MB;
                        p.Total_size -= Constants.MB * 2;
                        p.Free_size = p.Total_size;
                        if (p.Total_size < Constants.MB * 8)
                        {
                            disk.Partitions.Remove(p);
                        }
                    }
                }
            }

            // Snapshot taken after trimming; the list holds the same DiskInfo objects as
            // DiskInfos.
            this.OriginDiskInfos = DiskInfos.ToList();

            // 默认显示系统分区
            this.CurrentPartition = this.DiskInfos.FirstOrDefault(p => p.Is_system_disk)?.Partitions?.FirstOrDefault(p => p.Is_system_partition);
            if (this.CurrentPartition != null)
            {
                GABizHelper.SendGaDiskLayout(CurrentPartition.OwerDisk);
            }
            if (this.CurrentPartition != null)
            {
                // CurrentDisk is set to null so that the partition, not the disk, is the active
                // selection.
                this.CurrentPartition.Compress_size = 0.00;
                this.CurrentPartition.IsSelected = true;
                this.CurrentDisk = null;

                // SMART data is matched to the owning disk by Index; a missing entry is passed on
                // as null.
                var smartInfo = SmartInfoHelper.Instance.SmartInfos?.FirstOrDefault(s => s.Index == CurrentPartition.OwerDisk.Index);
                this.ShowSmartInfo = ConverterSmartInfo(smartInfo);
            }

            if (this._isNeedCreateAnalys)
            {
                // The flag is cleared before the analysis runs, so the analysis starts only once
                // per request.
                this._isNeedCreateAnalys = false;
                this.OnPartitionOperation(new PartitionOperation() { Type = PartitionOperationType.PartitionAnalys });
            }
        }

        #endregion
    }
}
