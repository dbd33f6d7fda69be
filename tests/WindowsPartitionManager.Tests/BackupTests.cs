using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TS.MvvmLight.Messaging;
using WindowsPartitionManager.Dialogs;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Managers;
using WindowsPartitionManager.Models;
using Xunit;

namespace WindowsPartitionManager.Tests
{
    /// <summary>
    /// The backup stores write into "Configures" beside the program assembly (there is no setting
    /// for it); the fixture removes that folder afterwards when the run created it.
    /// </summary>
    public class BackupConfiguresFixture : IDisposable
    {
        public string ConfiguresDir { get; } = Path.Combine(Path.GetDirectoryName(typeof(BackupTaskManager).Assembly.Location), "Configures");

        private readonly bool _existed;

        public BackupConfiguresFixture()
        {
            _existed = Directory.Exists(ConfiguresDir);
        }

        public void Dispose()
        {
            if (!_existed && Directory.Exists(ConfiguresDir))
            {
                Directory.Delete(ConfiguresDir, true);
            }
        }
    }

    /// <summary>
    /// Backup side: the task and log stores, the SQLite tree of a file backup, the replies of the
    /// backup core as the view models receive them, the manager and the disk matching. The restore
    /// dialog itself (BackupRestoreImpartVM) cannot be built without WPF: its PreviewViewType setter,
    /// run by the constructor, calls MessageDialog.
    /// </summary>
    public class BackupTests : IClassFixture<BackupConfiguresFixture>, IDisposable
    {
        private readonly BackupConfiguresFixture _fixture;
        private readonly string _tempDir = Path.Combine(Path.GetTempPath(), "wpm-backup-tests-" + Guid.NewGuid().ToString("N"));
        private readonly List<string> _taskGuids = new List<string>();
        private readonly List<object> _recipients = new List<object>();

        public BackupTests(BackupConfiguresFixture fixture)
        {
            _fixture = fixture;
            Directory.CreateDirectory(_tempDir);
        }

        public void Dispose()
        {
            foreach (var recipient in _recipients)
            {
                Messenger.Default.Unregister(recipient);
            }
            foreach (var guid in _taskGuids)
            {
                BackUpLogManager.Instance.DeleteBackupLog(guid);
                BackupTaskManager.Instance.RemoveBackupTask(guid);
            }
            Directory.Delete(_tempDir, true);
        }

        #region helpers

        private string NewBackupFile(string relativePath)
        {
            string path = Path.Combine(_tempDir, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "bk");
            return path;
        }

        private string NewTask(BackupTaskType type, string backupFile = null)
        {
            string guid = BackupTaskManager.Instance.AddNewBackupTask(type);
            _taskGuids.Add(guid);
            if (backupFile != null)
            {
                BackupTaskManager.Instance.AddBackupSuccessDocument(guid, backupFile);
            }
            return guid;
        }

        private List<BackupTaskData> ReadBackupConfigure()
        {
            string path = Path.Combine(_fixture.ConfiguresDir, "BackupConfigure.json");
            return File.Exists(path) ? JsonConvert.DeserializeObject<List<BackupTaskData>>(File.ReadAllText(path)) : new List<BackupTaskData>();
        }

        /// <summary>
        /// Sends a reply as NamePipeBaseLibrary broadcasts it. The finish of a file list waits for
        /// the SQLite worker, so the send is bounded in time.
        /// </summary>
        private static void Reply(int requestCmd, StatusType status, object data, ErrorCode errorCode = ErrorCode.None)
        {
            var info = new BaseLibCommunicationInfo<string>
            {
                Request_cmd = requestCmd,
                Status = status,
                Error_code = errorCode,
                Data = data == null ? null : JsonConvert.SerializeObject(data),
            };
            Assert.True(Task.Run(() => Messenger.Default.Send(info, ModuleIdType.BackUpAndRestore)).Wait(20000), "reply handler did not return");
        }

        private static void WaitUntil(Func<bool> condition)
        {
            var end = DateTime.UtcNow.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "timed out");
                Thread.Sleep(50);
            }
        }

        private FilesBackupSourcePreviewVM NewFilePreview(string backupFile)
        {
            var vm = new FilesBackupSourcePreviewVM(NewTask(BackupTaskType.FilesBackup, backupFile));
            _recipients.Add(vm);
            return vm;
        }

        private static FilePreviewPipeMsgReceiveInfo Listing(string currentPath, PreviewDirInfo[] dirs, PreviewFileInfo[] files)
        {
            return new FilePreviewPipeMsgReceiveInfo
            {
                Current_path = currentPath,
                Childrens = new FilePreviewPipeMsgReceiveInfo.ChildrenInfo { Dirs = dirs.ToList(), Files = files.ToList() }
            };
        }

        #endregion

        #region add and select backup tasks (Configures/BackupConfigure.json)

        [Fact]
        public void NewBackupTask_IsSelected_AndIsSavedOnlyOnceItHasABackupFile()
        {
            string guid = NewTask(BackupTaskType.FilesBackup);

            Assert.Equal(guid, BackupTaskManager.Instance.GetIsSelectedBackupTaskID());
            Assert.Equal(BackupTaskType.FilesBackup, BackupTaskManager.Instance.GetIsSelectedBackupTaskType(guid));
            Assert.True(BackupTaskManager.Instance.HasNotConfigureBackupTaskData());
            Assert.DoesNotContain(ReadBackupConfigure(), t => t.BackupTask_Guid == guid);

            string file = NewBackupFile("files.bk");
            string documentGuid = BackupTaskManager.Instance.AddBackupSuccessDocument(guid, file);

            var saved = Assert.Single(ReadBackupConfigure(), t => t.BackupTask_Guid == guid);
            Assert.Equal(file, Assert.Single(saved.BackupSuccessDocuments).BackupFile_Path);
            Assert.Equal(file, BackupTaskManager.Instance.GetBackupSuccessDocument(documentGuid).BackupFile_Path);
            Assert.False(BackupTaskManager.Instance.HasNotConfigureBackupTaskData());
        }

        [Fact]
        public void NewBackupTask_ReplacesTheUnconfiguredDraft_AndIsNumberedAfterItsType()
        {
            string draft = NewTask(BackupTaskType.None);
            string first = NewTask(BackupTaskType.SystemBackup, NewBackupFile("sys1.bk"));
            Assert.Null(BackupTaskManager.Instance.GetBackupTaskDataIsID(draft));

            string second = NewTask(BackupTaskType.SystemBackup);

            int firstNumber = BackupTaskManager.Instance.GetBackupTaskDataIsID(first).BackupTask_Type_ID;
            Assert.Equal(firstNumber + 1, BackupTaskManager.Instance.GetBackupTaskDataIsID(second).BackupTask_Type_ID);
        }

        #endregion

        #region import a .bk file

        [Fact]
        public void ImportedBackupFiles_AreKeptUnderOneImportTask_ThatIsNeverSelectedFirst()
        {
            string import1 = NewTask(BackupTaskType.UserImpartBackup, NewBackupFile("a.bk"));
            string import2 = NewTask(BackupTaskType.UserImpartBackup, NewBackupFile("b.bk"));

            Assert.Equal(import1, import2);
            Assert.Equal(2, BackupTaskManager.Instance.GetBackupTaskDataIsID(import1).BackupSuccessDocuments.Count);
            Assert.NotEqual(import1, BackupTaskManager.Instance.SetFirstBackTaksIsSelect());
        }

        /// <summary>
        /// Only a Files backup goes on to the file listing; another type, or an error, is shown as
        /// not a backup of this program.
        /// </summary>
        [Theory]
        [InlineData(nameof(BackupType.Disk), nameof(ErrorCode.None))]
        [InlineData(nameof(BackupType.Files), nameof(ErrorCode.Failed_Unkonow))]
        public void FileTypeReply_OtherThanAFilesBackup_ShowsNotThisAppBackup(string typeName, string errorName)
        {
            var type = Enum.Parse<BackupType>(typeName);
            var errorCode = Enum.Parse<ErrorCode>(errorName);
            var vm = NewFilePreview(NewBackupFile("type.bk"));
            Assert.Equal(BackupRestorePreviewViewType.BackupFileParsing, vm.PreviewViewType);

            Reply((int)RequestCmdType.BackupFileTypePreview, StatusType.Finish, new BackupFileTypePreviewReceiveInfo { Backup_type = type }, errorCode);

            Assert.Equal(BackupRestorePreviewViewType.BackupFileNotThisAppBackup, vm.PreviewViewType);
        }

        #endregion

        #region restore files: the preview in the SQLite tree

        [Fact]
        public void FileListReplies_AreStoredInSqlite_AndBuildTheTreeOnFinish()
        {
            var vm = NewFilePreview(NewBackupFile("tree.bk"));
            Reply((int)RequestCmdType.BackupFileTypePreview, StatusType.Finish, new BackupFileTypePreviewReceiveInfo { Backup_type = BackupType.Files });

            Reply((int)RequestCmdType.FilePreview, StatusType.Excuting, Listing("",
                new[] { new PreviewDirInfo { Name = "D:", Path = "D:\\", Last_modified_time = 86400 } }, new PreviewFileInfo[0]));
            Reply((int)RequestCmdType.FilePreview, StatusType.Excuting, Listing("D:\\",
                new[] { new PreviewDirInfo { Name = "Docs", Path = "D:\\Docs" } },
                new[] { new PreviewFileInfo { Name = "it's.txt", Path = "D:\\it's.txt", Size = 5 } }));
            Assert.Empty(vm.FilePreviewRootItems);
            Reply((int)RequestCmdType.FilePreview, StatusType.Finish, null);

            Assert.Equal(BackupRestorePreviewViewType.FilesBackupRestorePreview, vm.PreviewViewType);
            var root = Assert.Single(vm.FilePreviewRootItems);
            Assert.Equal("D:", root.Name);
            Assert.Equal("1970-01-02 00:00:00", root.LastMoidifiedDate);
            Assert.True(root.IsSelected);
            var docs = Assert.Single(root.Children, c => c.IsDirectory);
            Assert.True(Assert.Single(docs.Children).IsDummy);
            var file = Assert.Single(root.Children, c => !c.IsDirectory);
            Assert.Equal(("D:\\it's.txt", 5d, ".txt"), (file.FullPath, file.Size, file.Ending));
        }

        [Fact]
        public void SqliteTree_OfANewPreview_StartsEmpty()
        {
            Directory.CreateDirectory(_fixture.ConfiguresDir);
            var store = SqliteDataBaseManager.Instance;
            store.SqliteAddDataInit();
            store.EnqueueTask(() => store.InsertBatchAsync(new List<PreviewDirInfo> { new PreviewDirInfo { Name = "C:", Path = "C:\\" } }, new List<PreviewFileInfo>(), "Root"));
            store.SuccessStop();
            WaitUntil(() => store.IsRunFinish);
            Assert.Equal("C:\\", Assert.Single(store.InDatabaseDirsTableReadData("Root")).Path);

            store.SqliteAddDataInit();
            store.SuccessStop();
            WaitUntil(() => store.IsRunFinish);
            Assert.Empty(store.InDatabaseDirsTableReadData("Root"));
        }

        #endregion

        #region restore files: the failed-file log, and the backup logs

        [Fact]
        public void PartialFileRestoreLog_IsSaved_AndListedByTheLogDialog()
        {
            string file = NewBackupFile("log.bk");
            string guid = NewTask(BackupTaskType.FilesBackup, file);
            var failed = new List<string> { "D:\\Docs\\locked.doc" };

            BackUpLogManager.Instance.AddRestoreBackupFileSuccessLog(guid, RestoreModeType.Complete, "", "119/120", file, failed);

            string saved = File.ReadAllText(Path.Combine(_fixture.ConfiguresDir, "BackupLogDocument.json"));
            Assert.Contains("locked.doc", saved);
            var vm = new BackupLogManagerVM();
            var log = Assert.Single(vm.SuccBackupLogs);
            Assert.Equal(OperateLogType.ExecuteRestoreTaskSuccess, log.OperateLog_Type);
            Assert.Equal("119/120", log.OperateDetailInfo.BackupOrRestore_Completeness);
            Assert.Equal(failed, log.OperateDetailInfo.FailedFilePath_Collection);
            Assert.Empty(vm.FailBackupLogs);
        }

        #endregion

        #region restore a disk or partition: disk matching

        /// <summary>
        /// A live disk is matched to a backed-up one by this check MD5, so it must be a real MD5 of
        /// the disk's fields (empty fields are left out) and change with any of them.
        /// </summary>
        [Fact]
        public void DiskCheckMd5_IsTheMd5OfTheDiskFields()
        {
            byte[] fields;
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(512UL);
                writer.Write(256060514304UL);
                writer.Write((int)PartitionTableType.GPT);
                writer.Write(Encoding.UTF8.GetBytes("Disk 0"));
                writer.Write(Encoding.UTF8.GetBytes("S3Z9NB0K"));
                writer.Write(Encoding.UTF8.GetBytes("Samsung SSD"));
                writer.Flush();
                fields = stream.ToArray();
            }
            string expected = Convert.ToHexString(MD5.HashData(fields)).ToLowerInvariant();

            Assert.Equal(expected, MD5Helper.CountDiskChkMD5String(512, 256060514304, PartitionTableType.GPT, "Disk 0", null, "S3Z9NB0K", "Samsung SSD", ""));
            Assert.NotEqual(expected, MD5Helper.CountDiskChkMD5String(512, 256060514304, PartitionTableType.GPT, "Disk 0", null, "S3Z9NB0X", "Samsung SSD", ""));
        }

        /// <summary>
        /// In place, every backed-up partition and the live partitions they cover are ticked, and
        /// the disk rows must follow, since the start takes only the disks they mark. The dialog's
        /// constructor needs WPF, so the view model is made without it and given the disks.
        /// </summary>
        [Fact]
        public void RestoreInPlace_MarksTheBackedUpDisk_AndTheLiveDiskItCovers()
        {
            var vm = (BackupRestoreImpartVM)RuntimeHelpers.GetUninitializedObject(typeof(BackupRestoreImpartVM));
            var backedUp = new DiskPartitionManagerItem { PartitionManagerItems = new ObservableCollection<PartitionManagerItem> { new PartitionManagerItem { PartSize = 100 }, new PartitionManagerItem { PartSize = 50 } } };
            var covered = new DiskInfo { Partitions = new ObservableCollection<PartitionInfo> { new PartitionInfo { IsOriginalRestore = true }, new PartitionInfo() } };
            var other = new DiskInfo { Partitions = new ObservableCollection<PartitionInfo> { new PartitionInfo() } };
            vm.DiskPartManagerItemCollection = new ObservableCollection<DiskPartitionManagerItem> { backedUp };
            vm.DiskPartInfoItemCollection = new ObservableCollection<DiskInfo> { covered, other };

            vm.IsRestoreToSitu = true;

            Assert.Equal((true, null, false), (backedUp.IsChecked, covered.IsSelectedCheck, other.IsSelectedCheck));
            Assert.Equal(150, vm.SourceItemSize);
        }

        [Fact]
        public void Md5Helper_MatchesMd5_OverSeveralBlocks()
        {
            string input = new string('x', 150) + "disk";
            Assert.Equal(Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant(), MD5Helper.ComputeHash(input));
        }

        #endregion

        #region delete a backup task or file

        /// <summary>
        /// A backup file in a folder of its own name is a folder backup: the folder goes with it.
        /// </summary>
        [Theory]
        [InlineData("plain", "A.bk", false)]
        [InlineData("Sys1", "Sys1.bk", true)]
        public void DeletingABackupTask_RemovesItsFile_AndItsEntry(string folder, string name, bool folderGoes)
        {
            string file = NewBackupFile(Path.Combine(folder, name));
            string guid = NewTask(BackupTaskType.SystemBackup, file);

            BackupTaskManager.Instance.DeleteBackupFile(guid);
            BackupTaskManager.Instance.RemoveBackupTask(guid);

            Assert.False(File.Exists(file));
            Assert.Equal(folderGoes, !Directory.Exists(Path.Combine(_tempDir, folder)));
            Assert.DoesNotContain(ReadBackupConfigure(), t => t.BackupTask_Guid == guid);
        }

        #endregion

        #region backup manager

        [Fact]
        public void BackupManager_ListsEveryTasksFilesNewestFirst_OrOneTasksFiles()
        {
            string older = NewTask(BackupTaskType.FilesBackup, NewBackupFile("old.bk"));
            Thread.Sleep(20);
            string newer = NewTask(BackupTaskType.DiskOrPartitionBackup, NewBackupFile("new.bk"));

            var all = new BackupTaskManageVM(null);
            _recipients.Add(all);
            var ours = all.BackupSuccessDocumentList.Where(d => d.BackupTask_Guid == older || d.BackupTask_Guid == newer).Select(d => d.BackupTask_Guid);
            Assert.Equal(new[] { newer, older }, ours);
            Assert.Equal(all.SelectBackupValue, all.BackupTaskNameList[0].BackupTask_Guid);

            var one = new BackupTaskManageVM(older);
            _recipients.Add(one);
            Assert.Equal(older, Assert.Single(one.BackupSuccessDocumentList).BackupTask_Guid);
        }

        #endregion
    }
}
