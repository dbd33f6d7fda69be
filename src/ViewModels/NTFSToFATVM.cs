/*
 * Runs a dialog that lists files found on an NTFS partition being converted to FAT32 and lets the
 * user save them to another folder. The constructor checks the partition on a background task and
 * offers a repair if the check fails. It then asks the named pipe service to scan and loads the
 * result into NTFSLargeFileInfos. The save commands validate a chosen folder, give each file a
 * unique target path and pass the batch to MoveFiles. A one-second timer polls the moved byte
 * count to drive MovingProgress. _isConfirm and _isClickSave carry state from the confirm and save
 * actions into OnCancel.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Timer = System.Timers.Timer;
using System.Windows.Forms;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.ViewModels
{
    public class NTFSToFATVM : PartitionTaskVMBase
    {
        /// <summary>
        /// Polls move progress. Each StartTimer call replaces it, and the continuation in MoveFiles
        /// stops it.
        /// </summary>
        private Timer _timerGetTime;
        /// <summary>
        /// The time the last move started; OnMoveSure reports the minutes elapsed since then.
        /// </summary>
        private DateTime _saveTime;
        /// <summary>
        /// Disk list taken from the pipe client at construction. The save handlers search its
        /// partitions for the destination drive letter.
        /// </summary>
        private List<DiskInfo> _diksInfoCollection = new List<DiskInfo>();
        private ObservableCollection<NTFSLargeFileInfo> _nTFSLargeFileInfos = new ObservableCollection<NTFSLargeFileInfo>();
        /// <summary>
        /// Set by OnConfirm so that the next OnCancel skips disposing the pipe client.
        /// </summary>
        private bool _isConfirm;
        /// <summary>
        /// Byte total of the batch being moved, used as the denominator for MovingProgress.
        /// </summary>
        private double _totalMoveSize;
        /// <summary>
        /// Set as soon as a save is attempted, even if the folder dialog is then cancelled;
        /// OnCancel uses it to request a disk refresh.
        /// </summary>
        private bool _isClickSave;
        /// <summary>
        /// Each command getter builds a new DelegateCommand on every access.
        /// </summary>
        public DelegateCommand ExecuteSelectAll
        {
            get
            {
                return new DelegateCommand(OnSelectAll);
            }
        }

        public DelegateCommand<object> ExecuteSelect
        {
            get
            {
                return new DelegateCommand<object>(OnSelect);
            }
        }
        public DelegateCommand<object> ExecuteDropToFile
        {
            get
            {
                return new DelegateCommand<object>(OnDropToFile);
            }
        }
        public DelegateCommand<object> ExecuteSaveFile
        {
            get
            {
                return new DelegateCommand<object>(OnSaveFile);
            }
        }
        public DelegateCommand ExecuteSaveAllFile
        {
            get
            {
                return new DelegateCommand(OnSaveAllFile);
            }
        }
        public DelegateCommand ExecuteMoveSure
        {
            get
            {
                return new DelegateCommand(OnMoveSure);
            }
        }

        private bool _isSelectAll;

        public bool IsSelectAll
        {
            get { return _isSelectAll; }
            set { _isSelectAll = value;
                RaisePropertyChanged(nameof(IsSelectAll)); }
        }
        private bool _isScaning;

        public bool IsScaning
        {
            get { return _isScaning; }
            set { _isScaning = value;
                RaisePropertyChanged(nameof(IsScaning));
            }
        }

        private bool _isCheckFileSystem;

        public bool IsCheckFileSystem
        {
            get { return _isCheckFileSystem; }
            set
            {
                _isCheckFileSystem = value;
                RaisePropertyChanged(nameof(IsCheckFileSystem));
            }
        }

        private bool _isMoving;
        private bool _isMovingSuccess;

        public bool IsMoving
        {
            get { return _isMoving; }
            set { _isMoving = value;
                RaisePropertyChanged(nameof(IsMoving));
            }
        }

        public bool IsMovingSuccess
        {
            get { return _isMovingSuccess; }
            set
            {
                _isMovingSuccess = value;
                RaisePropertyChanged(nameof(IsMovingSuccess));
            }
        }
        private double _movingProgress;

        public double MovingProgress
        {
            get { return _movingProgress; }
            set { _movingProgress = value;
                RaisePropertyChanged(nameof(MovingProgress));
            }
        }

        public ObservableCollection<NTFSLargeFileInfo> NTFSLargeFileInfos
        {
            get { return _nTFSLargeFileInfos; }
            set
            {
                _nTFSLargeFileInfos = value;
                RaisePropertyChanged(nameof(NTFSLargeFileInfos));
            }
        }

        public NTFSToFATVM(TaskInfo task)
        {
            NewTask = task;
            _diksInfoCollection = NamedPipeClient.Instance.DiskInfos;
            // Raised before the background work starts, so the scanning state is visible at once.
            IsScaning = true;
            // The check, the optional repair and the start of the scan run on a thread-pool task,
            // off the caller's thread.
            Task.Factory.StartNew(() =>
            {
                IsCheckFileSystem = true;
                if (CmdHelper.CheckPartition(task.Source.Mount_point))
                {
                    IsCheckFileSystem = false;
                    ScanFile(task);
                }
                else
                {
                    // The return value says whether the user agreed to a repair; declining closes
                    // the dialog through OnCancel.
                    bool hasError = DialogHelper.ShowDialog(LanguageHelper.GetString("partition_repairsystem_tip"), LanguageHelper.GetString("Btn_Sure"), LanguageHelper.GetString("Btn_Cancel"));
                    if (hasError)
                    {
                        int result = CmdHelper.RepairPartition(task.Source.Mount_point);
                        IsCheckFileSystem = false;
                        // Only repair results 0 and 1 go on to the scan; any other value cancels
                        // the whole dialog.
                        if (result == 0 || result == 1)
                        {
                            ScanFile(task);
                        }
                        else
                        {
                            OnCancel();
                        }
                    }
                    else
                    {
                        OnCancel();
                    }

                }
            });
        }

        /// <summary>
        /// Asks the pipe service to scan the source partition against a FAT32 target of the same
        /// total size. A continuation then fetches the resulting file list synchronously.
        /// </summary>
        private void ScanFile(TaskInfo task)
        {
            NamedPipeClient.Instance.ScanPartFile(
                    new ScanPartFileMsg()
                    {
                        letter = task.Source.Mount_point,
                        Partition_id = task.Source.Device_id,
                        Source_type = task.Source.System_type,
                        Target_total_size = task.Source.Total_size,
                        Target_type = FileSystemType.FAT32
                    }).
                        ContinueWith(tk =>
                        {
                            // A missing result or any error code ends the scanning state and
                            // leaves the list as it was.
                            if (tk?.Result == null || tk?.Result.Error_code != ErrorCode.None)
                            {
                                IsScaning = false;
                                return;
                            }
                            _logger.Info($"t?.Result?.Error_code is {tk?.Result?.Error_code}");
                            var result = NamedPipeClient.Instance.GetPartFiles();
                            if (result != null && result.Error_code == ErrorCode.None)
                            {
                                if (result.Data != null)
                                {
                                    GAHelper.SendGAReport(GACategory.NtfsToFat, GAction.IntoFileList, "Null");
                                    // The list is replaced as a whole, so the new collection is
                                    // raised through the property setter.
                                    NTFSLargeFileInfos = new ObservableCollection<NTFSLargeFileInfo>(result.Data);
                                }
                            }
                            IsScaning = false;
                        });
        }

        /// <summary>
        /// Copies the current IsSelectAll value to each listed file; an empty or null list is left
        /// alone.
        /// </summary>
        private void OnSelectAll()
        {

            if (NTFSLargeFileInfos?.Any() == true)
            {
                foreach (var item in NTFSLargeFileInfos)
                {
                    item.IsSelected = IsSelectAll;
                }
            }
        }

        /// <summary>
        /// Recomputes IsSelectAll after one item toggles: true only when every item is selected,
        /// false when the list is null.
        /// </summary>
        private void OnSelect(object sender)
        {
            if (sender is NTFSLargeFileInfo ntfsLargeFileInfo)
            {
                IsSelectAll = NTFSLargeFileInfos?.All(s => s.IsSelected) ?? false;
            }
        }
        
        /// <summary>
        /// Opens Explorer with the file highlighted, using the /select switch with the path after
        /// the comma.
        /// </summary>
        private void OnDropToFile(object sender)
        {
            if (sender is NTFSLargeFileInfo ntfsLargeFileInfo)
            {
                Process.Start("explorer.exe", "/select," + ntfsLargeFileInfo.Source_path);
            }
        }

        /// <summary>
        /// Saves one file. In order, it checks that the folder exists, is not on the task's target
        /// partition, is not on a FAT32 partition and has room; then it names the file and moves
        /// it.
        /// </summary>
        private void OnSaveFile(object sender)
        {
            if (sender is NTFSLargeFileInfo ntfsLargeFileInfo)
            {
                _isClickSave = true;
                GAHelper.SendGAReport(GACategory.NtfsToFat, GAction.SaveAS,
                    SizeStringHelper.ByteToString(ntfsLargeFileInfo.Size, 0, SizeUnit.MB, true));
                FolderBrowserDialog dialog = new FolderBrowserDialog();
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    string targetDirectPath = dialog.SelectedPath;
                    if (!Directory.Exists(targetDirectPath))
                    {
                        DialogHelper.ShowDialog(LanguageHelper.GetString("part_ntfstofat_notexist"), LanguageHelper.GetString("Btn_OK"));
                        return;
                    }

                    // Reduces the folder to its drive letter, the form compared with Mount_point:
                    // D:\Backup gives root D:\ and then D:.
                    string driveLetter = Path.GetPathRoot(targetDirectPath).Replace("\\", "");
                    if (driveLetter == NewTask.Target.Mount_point)
                    {
                        DialogHelper.ShowDialog(LanguageHelper.GetString("part_ntfstofat_target"), LanguageHelper.GetString("Btn_OK"));
                        return;
                    }

                    // If no known partition has that letter, partition stays null: the FAT32 and
                    // space checks are skipped and MoveFiles does no size bookkeeping.
                    var partition = _diksInfoCollection.SelectMany(s => s.Partitions).FirstOrDefault(t => t.Mount_point == driveLetter);
                    if (_diksInfoCollection?.Any() == true)
                    {
                        if (partition != null && partition.System_type == FileSystemType.FAT32)
                        {
                            DialogHelper.ShowDialog(LanguageHelper.GetString("part_ntfstofat_fat"), LanguageHelper.GetString("Btn_OK"));
                            return;
                        }
                        else if (partition != null && partition.Free_size < ntfsLargeFileInfo.Size)
                        {
                            DialogHelper.ShowDialog(LanguageHelper.GetString("partition_task_error_1505"), LanguageHelper.GetString("Btn_OK"));
                            return;
                        }
                    }

                    // Target_path is assigned here, so the length check below sees the final,
                    // possibly renamed path.
                    CheckAndRenameFiles(new List<NTFSLargeFileInfo> { ntfsLargeFileInfo }, targetDirectPath);

                    // A target path longer than 260 characters is refused before anything is
                    // moved.
                    if (ntfsLargeFileInfo.Target_path.Length > 260)
                    {
                        DialogHelper.ShowDialog(LanguageHelper.GetString("part_ntfstofat_pathlong"), LanguageHelper.GetString("Btn_OK"));
                        return;
                    }
                    MoveFiles(partition, new List<NTFSLargeFileInfo>() { ntfsLargeFileInfo });
                }
            }
        }

        /// <summary>
        /// Applies the same checks as OnSaveFile to every selected file, testing their combined
        /// size against free space.
        /// </summary>
        private void OnSaveAllFile()
        {
            // selecteds is a deferred query, so each use filters NTFSLargeFileInfos again. The
            // items are the same objects, so the length check sees the Target_path values that
            // CheckAndRenameFiles set.
            var selecteds = NTFSLargeFileInfos?.Where(s => s.IsSelected == true);
            if (selecteds == null || !selecteds.Any())
            {
                DialogHelper.ShowDialog(LanguageHelper.GetString("part_ntfstofat_notargets"), LanguageHelper.GetString("Btn_OK"));
                return;
            }
            GAHelper.SendGAReport(GACategory.NtfsToFat,
                GAction.SaveAS, SizeStringHelper.ByteToString(selecteds.Sum(s => s.Size), 0, SizeUnit.MB, true));
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            _isClickSave = true;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                string targetDirectPath = dialog.SelectedPath;
                if (!Directory.Exists(targetDirectPath))
                {
                    DialogHelper.ShowDialog(LanguageHelper.GetString("part_ntfstofat_notexist"), LanguageHelper.GetString("Btn_OK"));
                    return;
                }

                string driveLetter = Path.GetPathRoot(targetDirectPath).Replace("\\", "");
                if (driveLetter == NewTask.Target.Mount_point)
                {
                    DialogHelper.ShowDialog(LanguageHelper.GetString("part_ntfstofat_target"), LanguageHelper.GetString("Btn_OK"));
                    return;
                }

                var partition = _diksInfoCollection.SelectMany(s => s.Partitions).FirstOrDefault(t => t.Mount_point == driveLetter);
                if (_diksInfoCollection?.Any() == true)
                {
                    if (partition != null && partition.System_type== FileSystemType.FAT32)
                    {
                        DialogHelper.ShowDialog(LanguageHelper.GetString("part_ntfstofat_fat"), LanguageHelper.GetString("Btn_OK"));
                        return;
                    }
                    else if (partition != null && partition.Free_size < selecteds.Sum(s => s.Size))
                    {
                        DialogHelper.ShowDialog(LanguageHelper.GetString("partition_task_error_1505"), LanguageHelper.GetString("Btn_OK"));
                        return;
                    }
                }

                CheckAndRenameFiles(selecteds.ToList(), targetDirectPath);
                // One overlong path blocks the whole batch.
                if (selecteds.Any(s => s.Target_path.Length > 260))
                {
                    DialogHelper.ShowDialog(LanguageHelper.GetString("part_ntfstofat_pathlong"), LanguageHelper.GetString("Btn_OK"));
                    return;
                }
                MoveFiles(partition, selecteds.ToList());
            }
        }

        /// <summary>
        /// Gives each file a target path in the folder and tracks the names already handed out in
        /// this batch. For example, two sources both named a.iso become a.iso and a(1).iso when
        /// neither name exists in the folder.
        /// </summary>
        private void CheckAndRenameFiles(List<NTFSLargeFileInfo> nTFSLargeFileInfos, string targetDirectPath)
        {
            List<string> sourceExistNames = new List<string>();
            foreach (var item in nTFSLargeFileInfos)
            {
                string name = Path.GetFileName(item.Source_path);
                item.Target_path = GetReName(name, targetDirectPath, sourceExistNames);
                sourceExistNames.Add(Path.GetFileName(item.Target_path));
            }
        }

        /// <summary>
        /// Recurses with a rising count until the candidate is neither an existing file in the
        /// folder nor a name already claimed (claimed names are compared case-insensitively). With
        /// video.mkv and video(1).mkv present, video.mkv yields folder\video(2).mkv. Returns the
        /// full path, not just the name.
        /// </summary>
        private string GetReName(string targetFileName, string targetDirectPath, List<string> sourceExistNames, int count = 0)
        {
            string newFileName = count > 0 ? $"{Path.GetFileNameWithoutExtension(targetFileName)}({count}){Path.GetExtension(targetFileName)}" : targetFileName;
            string path = Path.Combine(targetDirectPath, newFileName);
            if (File.Exists(path) || sourceExistNames.Contains(newFileName, StringComparer.OrdinalIgnoreCase))
            {
                count++;
                return GetReName(targetFileName, targetDirectPath, sourceExistNames, count);
            }
            return path;
        }

        /// <summary>
        /// Closes the progress view and reports the minutes since the move began, rounded by F0:
        /// 2.6 minutes is sent as 3Min.
        /// </summary>
        private void OnMoveSure()
        {
            IsMoving = false;
            GAHelper.SendGAReport(GACategory.NtfsToFat, GAction.ClickFinish, $"{(DateTime.Now - _saveTime).TotalMinutes:F0}Min");
        }

        /// <summary>
        /// Starts the move in the pipe service and starts polling. The continuation sets the
        /// outcome flags and stops the timer; on failure it shows either the failed files or a
        /// general error.
        /// </summary>
        private void MoveFiles(PartitionInfo partitionInfo, List<NTFSLargeFileInfo> nTFSLargeFileInfos)
        {
            IsMoving = true;
            IsMovingSuccess = false;
            _totalMoveSize = nTFSLargeFileInfos.Sum(s => s.Size);
            StartTimer();
            _saveTime = DateTime.Now;
            NamedPipeClient.Instance.MovePartFiles(nTFSLargeFileInfos).ContinueWith(t =>
            {
                // A null result is treated as a general failure.
                if (t?.Result == null)
                {
                    IsMoving = false;
                    _timerGetTime.Stop();
                    DialogHelper.ShowDialog(LanguageHelper.GetString("partition_task_error_1477"), LanguageHelper.GetString("Btn_OK"));
                    return;
                }
                if (t.Result.Error_code == ErrorCode.None)
                {
                    // On success the files are marked saved and the destination partition's sizes
                    // are updated locally, so later free-space checks count this batch. For
                    // example, 100 GB total with 40 GB used and 5 GB moved leaves 45 GB used and
                    // 55 GB free.
                    nTFSLargeFileInfos.ForEach(s => { s.IsSaved = true; });
                    if (partitionInfo != null)
                    {
                        partitionInfo.Used_size += nTFSLargeFileInfos.Sum(s => s.Size);
                        partitionInfo.Free_size = partitionInfo.Total_size - partitionInfo.Used_size;
                    }
                }
                else if (t.Result?.Data?.Any() == true)
                {
                    // An error code that comes with a list of names shows those names, numbered by
                    // FormatListWithNumbers.
                    IsMoving = false;
                    _timerGetTime.Stop();
                    DialogHelper.ShowDialog($"{LanguageHelper.GetString("part_ntfstofat_savefailed")}:{FormatListWithNumbers(t.Result.Data)}", LanguageHelper.GetString("Btn_OK"));
                    return;
                }
                else
                {
                    IsMoving = false;
                    _timerGetTime.Stop();
                    DialogHelper.ShowDialog(LanguageHelper.GetString("partition_task_error_1477"), LanguageHelper.GetString("Btn_OK"));
                    return;
                }
                // Only the success path reaches here; success is signalled by IsMovingSuccess, not
                // by MovingProgress reaching 100.
                IsMovingSuccess = true;
                _timerGetTime.Stop();

            });
            // StartTimer stops the timer created above, replaces it and resets MovingProgress to
            // 0.
            StartTimer();
        }

        /// <summary>
        /// Builds one line per item, numbered from 1: ["a.iso", "b.mkv"] gives "1.a.iso" and
        /// "2.b.mkv", each ending in a newline. An empty list gives an empty string.
        /// </summary>
        public string FormatListWithNumbers(List<string> items)
        {
            var result = new System.Text.StringBuilder();
            for (int i = 0; i < items.Count; i++)
            {
                result.AppendLine($"{i + 1}.{items[i]}");     
            }
            return result.ToString();   
        }

        /// <summary>
        /// Resets progress to 0 and stops any running timer before creating a new one.
        /// </summary>
        public void StartTimer()
        {
            MovingProgress = 0;
            _timerGetTime?.Stop();
            _timerGetTime = new Timer();
            // System.Timers.Timer raises Elapsed on a thread-pool thread every 1000 ms, so
            // GetDataProgressInfo runs off the UI thread.
            _timerGetTime.Elapsed += (o, e) => { GetDataProgressInfo(); };
            _timerGetTime.Interval = 1000;
            _timerGetTime.Enabled = true;
            _timerGetTime.Start();
        }

        /// <summary>
        /// Reads the moved byte count through NamedPipeClientQuery rather than NamedPipeClient.
        /// Progress is floor(moved / total × 100), capped at 99: 750 of 1000 gives 75, and 1000 of
        /// 1000 still gives 99.
        /// </summary>
        public void GetDataProgressInfo()
        {
            var result = NamedPipeClientQuery.Instance.GetMovedSize();
            if (result != null && result.Error_code == ErrorCode.None)
            {
                var res = Math.Floor(result.Data / _totalMoveSize * 100);
                MovingProgress = res > 99 ? 99 : res;
            }
        }

        /// <summary>
        /// base.OnCancel runs first in every case. A close that follows OnConfirm only clears
        /// _isConfirm. Any other close disposes the shared pipe client and, once a save was
        /// attempted, sends MsgType.RefreshDisk.
        /// </summary>
        protected override void OnCancel()
        {
            base.OnCancel();
            if (_isConfirm)
            {
                _isConfirm = false;
                return;
            }
            NamedPipeClient.Instance.Dispose();//释放命名管道对象
            if (_isClickSave)
            {
                Messenger.Default.Send(MsgType.RefreshDisk, MsgType.RefreshDisk);
            }

        }

        /// <summary>
        /// Marks the confirm so that the next OnCancel leaves the pipe client undisposed.
        /// </summary>
        protected override void OnConfirm()
        {
            _isConfirm = true;
            base.OnConfirm();
        }
    }
}
