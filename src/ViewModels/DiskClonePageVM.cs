/*
 * Holds which disk-clone mode the page is in. The mode is changed only through CloneOperateType,
 * by messages from the main page or by the private handlers. Each change to a different value
 * updates the shared ViewModelLocator's LastCloneDisk for OS or data cloning and sends an
 * analytics event before raising PropertyChanged. Message handlers are registered in the
 * constructor and again when the page loads.
 */
using System.Windows;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.Views;
using System.Linq;
using System.Windows.Controls;

namespace WindowsPartitionManager.ViewModels
{
    #region : Please note to use base class 'PageVMBase'
    public class DiskClonePageVM : PageVMBase
    {
        #endregion

        #region == Properties ==
        /// <summary>
        /// Current disk clone operation type
        /// </summary>
        private DiskCloneOperateType _cloneOperateType;
        /// <summary>
        /// The setter does its side effects only on a real change, so assigning the current mode
        /// again sends no event and raises no notification.
        /// </summary>
        public DiskCloneOperateType CloneOperateType
        {
            get => _cloneOperateType;
            set
            {
                if (_cloneOperateType != value)
                {
                    // If the "Locator" resource is missing or of another type, the side effects
                    // are skipped but the new mode is still stored and announced.
                    ViewModelLocator vml = Application.Current.Resources["Locator"] as ViewModelLocator;
                    if (vml != null)
                    {
                        switch (value)
                        {
                            case DiskCloneOperateType.CloneOSDisk:
                                if (vml.LastCloneDisk != null)
                                {
                                    vml.LastCloneDisk.IsOSCloneDisk = true;

                                    // The event label describes the first disk flagged as the
                                    // system disk; with no disk list or no system disk, no event
                                    // is sent.
                                    var disk = NamedPipeClient.Instance.DiskInfos?.FirstOrDefault(s => s.Is_system_disk);

                                    if (disk != null)
                                    {
                                        // The label is kind_type_count, for example a basic disk
                                        // with 3 partitions gives "basic_" plus Dpt_type plus
                                        // "_3"; a null partition list counts as 0.
                                        GAHelper.SendGAReport(GACategory.Disk_clone, GAction.EnterOSClone, $"{(disk.Is_dynamic ? "dynamic" : "basic")}_{disk.Dpt_type}_{disk.Partitions?.Count ?? 0}");
                                    }
                                }
                                break;
                            case DiskCloneOperateType.CloneDataDisk:
                                if (vml.LastCloneDisk != null)
                                {
                                    vml.LastCloneDisk.IsOSCloneDisk = false;
                                    // Unlike the OS case, this event is sent whenever
                                    // LastCloneDisk exists, with a fixed "Null" label.
                                    GAHelper.SendGAReport(GACategory.Disk_clone, GAction.EnterDataClone, "Null");
                                }
                                break;
                            case DiskCloneOperateType.ClonePartition:
                                // Partition cloning needs no LastCloneDisk and reports even when
                                // it is null.
                                GAHelper.SendGAReport(GACategory.Disk_clone_partition, GAction.EnterPartitionClone, "Null");
                                break;
                        }
                    }
                    _cloneOperateType = value;
                    RaisePropertyChanged();
                }
            }
        }
        #endregion

        #region == Commands ==
        #endregion

        #region == Construct and Initialize ==
        /// <summary>
        /// DiskClone and DiskCloneToSysData both lead to OS-disk cloning; only DiskCloneToData
        /// selects data-disk cloning.
        /// </summary>
        public DiskClonePageVM() : base()
        {
            // Registe message from main page
            Messenger.Default.Register<MsgType>(this, MsgType.DiskClone, type => CloneOperateType = DiskCloneOperateType.CloneOSDisk, true);
            Messenger.Default.Register<MsgType>(this, MsgType.DiskCloneToData, type => CloneOperateType = DiskCloneOperateType.CloneDataDisk, true);
            Messenger.Default.Register<MsgType>(this, MsgType.DiskCloneToSysData, type => CloneOperateType = DiskCloneOperateType.CloneOSDisk, true);
        }

        #region == Registe and UnRegiste event handler ==
        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            // Registe message from main page
            Messenger.Default.Register<MsgType>(this, MsgType.DiskCloneToMain, type => OnDiskCloneMenu(), true);
            Messenger.Default.Register<MsgType>(this, MsgType.DiskClone, type => CloneOperateType = DiskCloneOperateType.CloneOSDisk, true);
            Messenger.Default.Register<MsgType>(this, MsgType.DiskCloneToData, type => CloneOperateType = DiskCloneOperateType.CloneDataDisk, true);
            Messenger.Default.Register<MsgType>(this, MsgType.DiskCloneToSysData, type => CloneOperateType = DiskCloneOperateType.CloneOSDisk, true);
        }
        #endregion
        #endregion

        #region == Methods ==
        /// <summary>
        /// None has no case in the setter's switch, so this only stores the mode and notifies,
        /// leaving LastCloneDisk untouched.
        /// </summary>
        private void OnDiskCloneMenu()
        {
            this.CloneOperateType = DiskCloneOperateType.None;
        }

        /// <summary>
        /// Goes through the setter, so LastCloneDisk.IsOSCloneDisk becomes false and the data-clone
        /// event is sent.
        /// </summary>
        private void OnDiskDataClone()
        {
            this.CloneOperateType = DiskCloneOperateType.CloneDataDisk;
        }
        #endregion
    }
}
